/*
 * Drives one saved-user entry in a list. Init fills three labels from a USERDATA record and shows
 * a marker when the user's username plus url equals the "Portal" PlayerPrefs value. A left click
 * shows the progress bar and starts an asynchronous login GET; the JSON reply is stored on the API
 * handler, and its auth and status choose either a toast or, for "Active", saving the portal and
 * requesting channels. A right click opens a delete confirmation and records this entry's key on
 * GameController. The username+url key ties Init, Login and deletion together.
 */
using System;
using System.Net.Http;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ManageUser : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private Text nickname_text = null;
    [SerializeField]
    private Text Url_txt = null;
    [SerializeField]
    private Text userName_text = null;
    [SerializeField]
    private GameObject LoginImage = null;

    /// <summary>
    /// Set by Init and read by Login and the right-click path, so Init must run before any click
    /// reaches this entry.
    /// </summary>
    private USERDATA userdata;

    public void Init(USERDATA userdata)
    {
        // Removes every onClick listener on the Button, so clicks act here only through the
        // pointer handlers below.
        this.GetComponent<Button>().onClick.RemoveAllListeners();

        this.userdata = userdata;

        nickname_text.text = userdata.user_info.nickName;
        Url_txt.text = userdata.server_info.url;
        userName_text.text = userdata.user_info.username;
        // The key is a plain concatenation, e.g. username "bob" and url "srv" give "bobsrv". Login
        // stores the same form under "Portal" on success, so only the last successfully logged-in
        // entry shows the marker.
        if (userdata.user_info.username + userdata.server_info.url == PlayerPrefs.GetString("Portal"))
        {
            LoginImage.SetActive(true);
        }
        else
        {
            LoginImage.SetActive(false);
        }
    }

    private async void Login()
    {
        // Targets serverurl, not the displayed url. loginApi is appended as is, so the query text
        // follows directly after it. Null credentials become empty strings before escaping.
        string url = userdata.server_info.serverurl + "/" + GameController.Instance.APIhandlerInstance.loginApi +
       "username=" + Uri.EscapeDataString(userdata.user_info.username ?? "") + "&password=" + Uri.EscapeDataString(userdata.user_info.password ?? "");
        try
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                string responseContent = await response.Content.ReadAsStringAsync();
                // Overwrites the shared logininfo, which the branches below and other users of the
                // API handler read.
                GameController.Instance.APIhandlerInstance.logininfo = JsonUtility.FromJson<USERDATA>(responseContent);

                // auth 0 is checked first, so status is not looked at for a rejected login.
                if (GameController.Instance.APIhandlerInstance.logininfo.user_info.auth == 0)
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    MaterialUI.ToastManager.Show(GetComponent<Language>().LoginInvalidUserPassPopup
                            , 2.0f, Color.white, Color.black, 36, null);
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status == "Expired")
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    MaterialUI.ToastManager.Show(GetComponent<Language>().LoginAccountStatusExpiredPopup
                            , 2f, Color.white, Color.black, 36, null);
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status == "Disabled")
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    MaterialUI.ToastManager.Show(GetComponent<Language>().LoginAccountStatusDisablePopup
                            , 2f, Color.white, Color.black, 36, null);
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status == "Active")
                {

                    // Seeds the key only on first use, with a time one day in the past.
                    if (!PlayerPrefs.HasKey("ChannelAutoUpdate"))
                    {
                        PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
                    }
                    // This branch leaves the progress bar on; every other outcome hides it.
                    PlayerPrefs.SetString("Portal", userdata.user_info.username + userdata.server_info.url);
                    GameController.Instance.GetChannels(userdata.user_info.username + userdata.server_info.url, userdata.server_info.serverurl, false);
                }
                else
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    // Any status other than the three named ones shows the server's own message.
                    MaterialUI.ToastManager.Show(GameController.Instance.APIhandlerInstance.logininfo.user_info.message
                            , 2f, Color.white, Color.black, 36, null);
                }
            }
            else
            {
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                // A non-success HTTP status shows its reason phrase.
                MaterialUI.ToastManager.Show(response.ReasonPhrase
                            , 2f, Color.white, Color.black, 36, null);
            }
        }
        catch (Exception e)
        {
            // Catches failures from the request, reading the body or parsing the JSON.
            GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
            MaterialUI.ToastManager.Show(e.Message
                        , 2f, Color.white, Color.black, 36, null);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
            Login();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            MaterialUI.DialogManager.ShowAlert("Are you sure you want to delete this user?", () =>
            {
                GameController.Instance.Delete();
            }, "Yes", "Delete", MaterialUI.MaterialIconHelper.GetIcon(MaterialUI.MaterialIconEnum.DELETE), null, "No");
            // Set right after the dialog opens, so the key is in place when the Yes callback calls
            // Delete.
            GameController.Instance.currentDeleteUser = userdata.user_info.username + userdata.server_info.url;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover grows the entry to 110%; exit, press and release all reset it to 1.
        transform.localScale = Vector3.one * 1.1f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.0f;
    }
}
