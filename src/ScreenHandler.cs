/*
 * Switches between the login, user list and dashboard panels, writes category and catch-up lists
 * into text fields, and starts live channels through videoPanelChannel. Its data comes from
 * GameController.Instance, so that must be set first. Refreshing channels and installing the EPG
 * are chained: the EPG coroutine waits until IsUpdationCompleted is true.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ScreenHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject LoginPanel = null;
    [SerializeField]
    private GameObject UserListPanel = null;
    [SerializeField]
    private GameObject UserCard = null;
    [SerializeField]
    private GameObject DashBoard = null;
    [SerializeField]
    private GameObject CategoryListPanel = null;
    [SerializeField]
    private Text CategoryList = null;
    [SerializeField]
    private GameObject CatchupPanel = null;
    [SerializeField]
    private Text CatchupTitle = null;
    [SerializeField]
    private Text CatchupDateList = null;
    [SerializeField]
    private VideoPanelChannel videoPanelChannel = null;

    private List<GameObject> userCards = new List<GameObject>();

    public void ShowUserList()
    {
        // Cards from an earlier call are destroyed first, so calling this again does not duplicate
        // them.
        userCards.ForEach(Destroy);
        userCards.Clear();
        Dictionary<string, USERDATA> users = DataHandler.GetUsersdata();
        foreach (USERDATA user in users.Values)
        {
            // Copies the hidden template under UserListPanel and activates the copy.
            GameObject card = Instantiate(UserCard, UserListPanel.transform);
            card.SetActive(true);
            card.GetComponent<ManageUser>().Init(user);
            userCards.Add(card);
        }
        DashBoard.SetActive(false);
        // With no saved users only the login panel shows; otherwise only the user list does.
        UserListPanel.SetActive(users.Count > 0);
        LoginPanel.SetActive(users.Count == 0);
    }

    public void ShowDashBoard()
    {
        DashBoard.SetActive(true);
        UserListPanel.SetActive(false);
        LoginPanel.SetActive(false);
    }

    public void OpenCatergotyListPanel(string type)
    {
        GameController gc = GameController.Instance;
        // "Live", "Movie" and "Series" pick their lists; any other type, such as "Episode", uses
        // Default_AvailableSessionCat.
        List<Categories> categories = type == "Live" ? gc.Default_categories_LiveStream : type == "Movie" ? gc.Default_AvailableMovCat : type == "Series" ? gc.Default_AvailableSeriesCat : gc.Default_AvailableSessionCat;
        List<string> lines = new List<string>();
        for (int i = 0; i < categories.Count; i++)
        {
            int count = type == "Series" ? categories[i].availableChannel_Stream.Count : type == "Episode" ? categories[i].episodes.Count : categories[i].availableChannel.Count;
            // Numbered from 0, as in "0. Sports (12)", the same index OpenLiveTv takes as
            // categoryIndex.
            lines.Add(i + ". " + categories[i].category_name + " (" + count + ")");
        }
        CategoryList.text = string.Join("\n", lines);
        CategoryListPanel.SetActive(true);
    }

    public void CheckUpdation(bool updateChannels, bool installEpg)
    {
        USERDATA user = GameController.Instance.CurrentUserData;
        if (updateChannels)
        {
            GameController.Instance.APIhandlerInstance.GetUserChannels(user.user_info.username, user.user_info.password, user.server_info.serverurl);
        }
        if (installEpg)
        {
            StartCoroutine(InstallEpgWhenUpdated());
        }
    }

    /// <summary>
    /// Checks once per frame and only calls Epg after the flag is true.
    /// </summary>
    IEnumerator InstallEpgWhenUpdated()
    {
        while (!GameController.Instance.IsUpdationCompleted)
        {
            yield return null;
        }
        GameController.Instance.APIhandlerInstance.Epg();
    }

    public IEnumerator CreateCatchupDateList(string json, int streamId, string name)
    {
        List<string> dates = new List<string>();
        foreach (JsonData listing in JsonMapper.ToObject(json)["epg_listings"])
        {
            // Keeps the part of start before the first space. A listing that lacks start or
            // has_archive throws KeyNotFoundException.
            string date = listing["start"].ToString().Split(' ')[0];
            if (listing["has_archive"].ToString() == "1" && !dates.Contains(date))
            {
                // Dates with an archive are kept once each, in the order first seen.
                dates.Add(date);
            }
        }
        CatchupTitle.text = name;
        CatchupDateList.text = string.Join("\n", dates);
        CatchupPanel.SetActive(true);
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
        yield break;
    }

    public void OpenLiveTv(int categoryIndex, int channelIndex, int screenNo)
    {
        GameController gc = GameController.Instance;
        PlayerPrefs.SetInt("ScreenNo", screenNo);
        gc.CurrentCategories = gc.Default_categories_LiveStream[categoryIndex];
        AvailableChannel channel = gc.CurrentCategories.availableChannel[channelIndex];
        if (screenNo > 0)
        {
            // Stores the channel's position in the flat live list. IndexOf matches by stream_id
            // and gives -1 when the channel is absent.
            PlayerPrefs.SetString("MSPath" + screenNo, gc.CurrentUserChannels.available_channels_LiveStream.IndexOf(channel).ToString());
        }
        gc.channelIndex = channelIndex - 1;
        videoPanelChannel.PlayNextChannel();
        // Screen 0 cancels "SetEpgSeek"; screen 2 cancels "SetEpgSeekMS2". The cancel runs before
        // StartEpgPrcess begins for the new channel.
        videoPanelChannel.CancelInvoke(screenNo == 0 ? "SetEpgSeek" : "SetEpgSeekMS" + screenNo);
        videoPanelChannel.StartEpgPrcess(channel);
    }
}
