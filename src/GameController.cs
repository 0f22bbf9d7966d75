/*
 * Central MonoBehaviour that the other components reach through the static Instance. It holds the
 * scene references for live TV, multi-screen and movie or series panels, and the current user's
 * state. GetChannels loads that state from DataHandler, takes channels from the cache or asks
 * APIhandler to download them, and then switches to the dashboard. Delete removes a user from all
 * four stores. The Call_ methods render data that other code has put into currentMovieInfo or
 * categories_Seasons.
 */
using System.Collections.Generic;
using System.IO;
using UMP;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; ScreenHandler reads it, so it is null until this component has woken.
    /// </summary>
    public static GameController Instance;

    [HideInInspector]
    public APIhandler APIhandlerInstance;
    [HideInInspector]
    public UIController UIControllerInstance;
    [HideInInspector]
    public ScreenHandler ScreenHandlerInstance;

    [Header("Live TV")]
    public UniversalMediaPlayer UMP_Live;
    public GameObject liveTvLoader;
    public Text liveTvError;
    public Text liveTvChannelName;
    public Text ChannelNamePanel;
    public GameObject FavLiveMarker;
    public Text epg1, epg2, epg3, epg4;

    [Header("Multi screen")]
    public Slider MS1LiveSlider, MS2LiveSlider, MS3LiveSlider, MS4LiveSlider;
    public Text MS1NowPlaying, MS1NowProgrammeTime, MS1nextProgramme, MS1NextProgrammeTime;
    public Text MS2NowPlaying, MS2NowProgrammeTime, MS2nextProgramme, MS2NextProgrammeTime;
    public Text MS3NowPlaying, MS3NowProgrammeTime, MS3nextProgramme, MS3NextProgrammeTime;
    public Text MS4NowPlaying, MS4NowProgrammeTime, MS4nextProgramme, MS4NextProgrammeTime;

    [Header("Movie and series")]
    public GameObject MovieInfoPanel;
    public Text MovieName, MovieGenre, MovieDuration, MoviePlot;
    public GameObject SeriesInfoPanel;
    public Text SeriesEpisodeList;

    [HideInInspector]
    public USERDATA CurrentUserData;
    [HideInInspector]
    public ServerAPIDATA CurrentUserChannels = new ServerAPIDATA();
    [HideInInspector]
    public FAVDATA CurrentFavData = new FAVDATA();
    [HideInInspector]
    public EPGDATA CurrentEPGData = new EPGDATA();
    [HideInInspector]
    public List<Categories> Default_categories_LiveStream = new List<Categories>(), Default_AvailableMovCat = new List<Categories>(), Default_AvailableSeriesCat = new List<Categories>(), Default_AvailableSessionCat = new List<Categories>();
    [HideInInspector]
    public List<AvailableChannel_Stream> Default_availableSeries = new List<AvailableChannel_Stream>();
    [HideInInspector]
    public List<programme> EpgPrograme = new List<programme>();
    /// <summary>
    /// ScreenHandler.OpenLiveTv sets this to one less than the requested channel before calling
    /// PlayNextChannel.
    /// </summary>
    [HideInInspector]
    public int channelIndex;
    [HideInInspector]
    public Categories CurrentCategories;
    [HideInInspector]
    public AvailableChannel currentAvailableChannel;
    [HideInInspector]
    public Movie_INFO currentMovieInfo;
    [HideInInspector]
    public string currentDeleteUser;
    /// <summary>
    /// Starts true; ScreenHandler's EPG coroutine waits each frame until it is true.
    /// </summary>
    [HideInInspector]
    public bool IsUpdationCompleted = true;
    [HideInInspector]
    public bool blnShowSeriesnfo;

    void Awake()
    {
        Instance = this;
        // The three components must be on this same GameObject, as Scene arranges.
        APIhandlerInstance = GetComponent<APIhandler>();
        UIControllerInstance = GetComponent<UIController>();
        ScreenHandlerInstance = GetComponent<ScreenHandler>();
    }

    void Start()
    {
        ScreenHandlerInstance.ShowUserList();
    }

    /// <summary>
    /// The key must be in Users.json, or the indexer throws KeyNotFoundException, while missing
    /// favourites or EPG entries fall back to new empty objects. With isUpdate, or with no cached
    /// channels, the catalogue is reset and a download is requested. The Default lists then alias
    /// the lists inside the CurrentUserChannels object that is current at that point. The dashboard
    /// is shown and the progress bar hidden as soon as the download call returns.
    /// </summary>
    public void GetChannels(string key, string serverUrl, bool isUpdate)
    {
        CurrentUserData = DataHandler.GetUsersdata()[key];
        Dictionary<string, FAVDATA> favourites = DataHandler.GetFavInfo();
        CurrentFavData = favourites.ContainsKey(key) ? favourites[key] : new FAVDATA();
        Dictionary<string, EPGDATA> epg = DataHandler.GetEpgInfo();
        CurrentEPGData = epg.ContainsKey(key) ? epg[key] : new EPGDATA();
        Dictionary<string, ServerAPIDATA> channels = DataHandler.GetChannelInfo();
        if (isUpdate || !channels.ContainsKey(key))
        {
            CurrentUserChannels = new ServerAPIDATA();
            APIhandlerInstance.GetUserChannels(CurrentUserData.user_info.username, CurrentUserData.user_info.password, serverUrl);
        }
        else
        {
            CurrentUserChannels = channels[key];
        }
        Default_categories_LiveStream = CurrentUserChannels.categories_LiveStream;
        Default_AvailableMovCat = CurrentUserChannels.categories_Movie;
        Default_AvailableSeriesCat = CurrentUserChannels.categories_SeriesStream;
        Default_availableSeries = CurrentUserChannels.available_channels_SeriesStream;
        ScreenHandlerInstance.ShowDashBoard();
        UIControllerInstance.ProgressBar.SetActive(false);
    }

    /// <summary>
    /// currentDeleteUser must be set first. Dictionary.Remove ignores an absent key, but a null key
    /// throws ArgumentNullException. The saved "Portal" preference is cleared only if it names this
    /// user, and the rebuilt list shows the login panel once no users remain.
    /// </summary>
    public void Delete()
    {
        Dictionary<string, USERDATA> users = DataHandler.GetUsersdata();
        users.Remove(currentDeleteUser);
        DataHandler.SaveUsersdata(users);
        Dictionary<string, ServerAPIDATA> channels = DataHandler.GetChannelInfo();
        channels.Remove(currentDeleteUser);
        DataHandler.SaveUsers_ChannelInfo(channels);
        Dictionary<string, FAVDATA> favourites = DataHandler.GetFavInfo();
        favourites.Remove(currentDeleteUser);
        DataHandler.SaveFav(favourites);
        Dictionary<string, EPGDATA> epg = DataHandler.GetEpgInfo();
        epg.Remove(currentDeleteUser);
        DataHandler.SaveEPG(epg);
        if (PlayerPrefs.GetString("Portal") == currentDeleteUser)
        {
            PlayerPrefs.DeleteKey("Portal");
        }
        ScreenHandlerInstance.ShowUserList();
    }

    public void CheckFavLive(int streamId)
    {
        // The marker is shown exactly when the current favourites hold a channel with this
        // stream_id.
        FavLiveMarker.SetActive(CurrentFavData.FavLive.Find(x => x.stream_id == streamId) != null);
    }

    public void DeleteEpgBinFile()
    {
        // File.Delete raises no error when the file does not exist.
        File.Delete(DataHandler.EpgPath);
    }

    public void Call_MovieInfoGetSuccesFully()
    {
        // currentMovieInfo must already hold the fetched movie.
        MovieName.text = currentMovieInfo.movie_data.name;
        MovieGenre.text = currentMovieInfo.info.genre;
        MovieDuration.text = currentMovieInfo.info.duration;
        MoviePlot.text = currentMovieInfo.info.plot;
        MovieInfoPanel.SetActive(true);
    }

    public void Call_SeriesInfoGetSuccesFully()
    {
        // Seasons with episodes "Pilot" and "Two" under "Season 1" give "Season 1\n  Pilot\n
        // Two"; the episodes are the lists Categories.Init filled.
        List<string> lines = new List<string>();
        foreach (Categories season in CurrentUserChannels.categories_Seasons)
        {
            lines.Add(season.category_name);
            season.episodes.ForEach(x => lines.Add("  " + x.title));
        }
        SeriesEpisodeList.text = string.Join("\n", lines);
        SeriesInfoPanel.SetActive(true);
    }
}
