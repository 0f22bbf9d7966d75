/*
 * Component whose public string fields hold user-facing messages with English defaults; Scene adds
 * one to the controller and one to the user card.
 */
using UnityEngine;

public class Language : MonoBehaviour
{
    public string LoginInvalidUserPassPopup = "Invalid username or password";
    public string LoginAccountStatusExpiredPopup = "Your account has expired";
    public string LoginAccountStatusDisablePopup = "Your account is disabled";
    public string LoginUserAddedPopup = "User added";
    public string RefreshLoaderPopup = "Downloading channels, movies and series...";
    public string RefreshLoaderPopupHeader = "Refresh";
    public string RefreshSuccessToastPopup = "Channels refreshed successfully";
    public string EpgLoader = "Downloading the programme guide...";
    public string EpgPopupHeader = "EPG";
    public string EpgSuccessToast = "EPG installed";
}
