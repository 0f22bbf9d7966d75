/*
 * Logs users in to a remote media server and downloads that account's live channels, movies,
 * series, categories, episodes, programme guide and catch-up data. Each request is a URL made of a
 * server base, a script path, escaped username and password query parameters and an action
 * fragment, fetched with HttpClient. JSON replies are parsed with JsonUtility or LitJson, and XML
 * with XmlDocument, into the shared GameController.Instance state, then saved through DataHandler
 * and PlayerPrefs. A login leads to GameController.GetChannels, and a refresh runs ChannelAPI,
 * which starts one parse coroutine per reply. Two dialog fields let the asynchronous methods and
 * their error paths close the dialogs they opened.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Http;
using System.Xml;
using LitJson;
using System.IO.Compression;
using MaterialUI;
using System.Linq;
using System.Threading.Tasks;


/// <summary>
/// MonoBehaviour that runs every server call on the GameObject that also carries the UIController
/// and Language components it looks up with GetComponent.
/// </summary>
public class APIhandler : MonoBehaviour
{
    /// <summary>
    /// Server base address; ChannelAPI overwrites it with the base passed for each refresh.
    /// </summary>
    [Header("URL")]
    [SerializeField]
    [TextArea]
    string BaseURL;
    [SerializeField]
    string NETWORKURL;

    /// <summary>
    /// Script path for the login request; Movie_Info and GetEpisode reuse it. It ends in "?", so
    /// the username parameter can be appended directly.
    /// </summary>
    [SerializeField]
    public string loginApi = "player_api.php?";
    /// <summary>
    /// Script path for the six refresh requests; each URL is BaseURL + "/" + this + credentials +
    /// one of the action fragments below.
    /// </summary>
    [SerializeField]
    string channelApi = "player_api.php?";
    /// <summary>
    /// Action fragments begin with "&amp;" because they follow the password parameter.
    /// </summary>
    [SerializeField]
    string live_categories = "&action=get_live_categories";
    [SerializeField]
    string movie_categories = "&action=get_vod_categories";
    [SerializeField]
    string series_categories = "&action=get_series_categories";
    [SerializeField]
    string live_StreamAPI = "&action=get_live_streams";
    [SerializeField]
    string movie_StreamAPI = "&action=get_vod_streams";
    [SerializeField]
    string series_StreamAPI = "&action=get_series";
    [SerializeField]
    string Movie_InfoAPI;
    /// <summary>
    /// Series id fragment; GetEpisode appends the escaped series id right after it.
    /// </summary>
    [SerializeField]
    string Series_EpisodeAPI = "&action=get_series_info&series_id=";
    /// <summary>
    /// Guide script path; Epg appends only the credentials, with no action fragment.
    /// </summary>
    [SerializeField]
    string EPG_Api = "xmltv.php?";
    /// <summary>
    /// Reply of the latest successful login. CreateClientUrl reads its server address, so it refers
    /// to the account just added and not the active one.
    /// </summary>
    public USERDATA logininfo;

    /// <summary>
    /// Progress dialogs kept in fields: ChannelAPI and Epg open them, and the coroutine, failure
    /// branches and catch blocks close them later.
    /// </summary>
    [HideInInspector]
    DialogProgress UpdateDdialog, EpgLoaderDialog;


    void Start()
    {

    }

    /// <summary>
    /// Login entry point. It disables the login button before the request, and each outcome of Log
    /// turns it back on.
    /// </summary>
    public void Login_Method(string userName, string userpassword,string link)
    {
       
        GameController.Instance.UIControllerInstance.LoginBTN.interactable = false;
        // Log is async void, so this call returns at its first await and the UI stays responsive.
        Log(userName, userpassword, link);
       
    }


    /// <summary>
    /// Sends the login GET with HttpClient and hands a successful body to Processjson_login. A
    /// non-success status and a thrown exception are handled the same way: hide the progress bar
    /// and toast the reason or message. Because the try covers the whole request, nothing escapes
    /// this async void method.
    /// </summary>
    async void Log(string userName, string userPassword, string link)
    {
        // Username and password are escaped with Uri.EscapeDataString, so characters such as "&"
        // or "=" in a password stay inside the value.
        string url_server_login = link + "/" + loginApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword);

        try
        {
            var _client = new HttpClient();
            var result = await _client.GetAsync(url_server_login);
            if (result.IsSuccessStatusCode)
            {
                var resp = await result.Content.ReadAsStringAsync();
                // The button is enabled again before parsing, so it comes back even if
                // Processjson_login rejects the account.
                GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                Processjson_login(resp, link);
            }
            else
            {
                GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
                ToastManager.Show(result.ReasonPhrase, 2.0f, Color.white, Color.black, 36);
                Debug.Log(result.ReasonPhrase);
            }
        }
        catch (Exception e)
        {
            GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
            this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
        }
    }

    /// <summary>
    /// Coroutine form of the same login, using UnityWebRequest. Network and HTTP errors toast the
    /// error text, or the body when the error is empty. A success with a blank body does nothing.
    /// </summary>
    IEnumerator Login(string userName, string userPassword, string link)
    {
        string url_server_login = link + "/" + loginApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword);



        using (UnityWebRequest www1 = UnityWebRequest.Get(url_server_login))
        {


            yield return www1.SendWebRequest();

            if (www1.isNetworkError || www1.isHttpError)
            {
                GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
                if (!string.IsNullOrEmpty(www1.error))
                {
                    ToastManager.Show(www1.error, 2.0f, Color.white, Color.black, 36);
                }
                else
                {
                    ToastManager.Show(www1.downloadHandler.text, 2.0f, Color.white, Color.black, 36);
                }
            }

            else
            {
                // Trim makes a whitespace-only reply count as blank, so it never reaches the JSON
                // parser.
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                    Processjson_login(www1.downloadHandler.text, link);
                }


            }


        }
    }


    /// <summary>
    /// Checks the login reply in order: auth 0 means bad credentials, status "Expired" means an
    /// expired account, and any other status except "Active" shows the server's own message. Each
    /// failure hides the progress bar and returns before anything is stored. An active account is
    /// saved under the key username + server_info.url, and its channels are then loaded.
    /// </summary>
    private void Processjson_login(string jsonString, string url)
    {

        // Overwrites logininfo even when the checks below reject the login.
        logininfo = JsonUtility.FromJson<USERDATA>(jsonString);


        if (logininfo.user_info.auth == 0)
        {
            this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
            ToastManager.Show(this.gameObject.GetComponent<Language>().LoginInvalidUserPassPopup, 2.0f, Color.white, Color.black, 36);
            return;
        }
        else if (logininfo.user_info.status == "Expired")
        {
            this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
            ToastManager.Show(this.gameObject.GetComponent<Language>().LoginAccountStatusExpiredPopup, 2.0f, Color.white, Color.black, 36);
            return;
        }
        else if (logininfo.user_info.status != "Active")
        {
            this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
            ToastManager.Show(logininfo.user_info.message, 2.0f, Color.white, Color.black, 36);
            return;
        }

        logininfo.user_info.nickName = "Developer";
        // serverurl keeps the base the user typed (link), while the dictionary key uses
        // server_info.url from the reply. Later URLs are built from serverurl.
        logininfo.server_info.serverurl = url;
        logininfo.user_info.isM3ULogin = false;
        Dictionary<string, USERDATA> users = DataHandler.GetUsersdata();
        // Only an account that is new under this key resets the language and category sort
        // preferences to 0. Logging in again to a known account keeps them and does not replace
        // the stored entry.
        if (!users.ContainsKey(logininfo.user_info.username + logininfo.server_info.url))
        {
            users.Add(logininfo.user_info.username + logininfo.server_info.url, logininfo);
            PlayerPrefs.SetInt("PlayerLanguage", 0);
            PlayerPrefs.SetInt("SortCahnnelCategory", 0);
           
        }
        // Saved on every successful login, including when nothing new was added.
        DataHandler.SaveUsersdata(users);
        PlayerPrefs.SetInt("PlayerLoginOnce", 1);
        ToastManager.Show(this.gameObject.GetComponent<Language>().LoginUserAddedPopup, 2.0f, Color.white, Color.black, 36);
        // GameController.GetChannels receives the same key string used for the users dictionary
        // and the "Portal" preference.
        GameController.Instance.GetChannels(logininfo.user_info.username + logininfo.server_info.url, CreateClientUrl(), false);
        PlayerPrefs.SetString("Portal", logininfo.user_info.username + logininfo.server_info.url);

        // Seeding the stamp with yesterday's time makes InstallEPG see a gap of at least one day
        // (Days = 1), which triggers the update path on the first run.
        if (!PlayerPrefs.HasKey("ChannelAutoUpdate"))
        {
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());

        }
        this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
    }


    /// <summary>
    /// Wraps ChannelAPI so exceptions from HttpClient, such as an unreachable host, close the
    /// refresh dialog and show a toast. Failed status codes are handled inside ChannelAPI.
    /// </summary>
    public async void GetUserChannels(string userName, string userPassword, string baseUrl)
    {
        try
        {
            await ChannelAPI(userName, userPassword, baseUrl);
        }
        catch (Exception e)
        {
            UpdateDdialog.Hide();
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
        }
    }


    /// <summary>
    /// Inflates a gzip byte array into a new array by reading the stream in 4096-byte chunks into a
    /// MemoryStream until Read returns 0. For example, 10000 decompressed bytes take reads of 4096,
    /// 4096 and 1808, and then a read of 0 ends the loop.
    /// </summary>
    private static byte[] Decompress(byte[] gzip)
    {
        // Create a GZIP stream with decompression mode.
        // ... Then create a buffer and write into while reading from the GZIP stream.
        using (GZipStream stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
        {
            const int size = 4096;
            byte[] buffer = new byte[size];
            using (MemoryStream memory = new MemoryStream())
            {
                int count = 0;
                do
                {
                    count = stream.Read(buffer, 0, size);
                    if (count > 0)
                    {
                        memory.Write(buffer, 0, count);
                    }
                }
                while (count > 0);
                return memory.ToArray();
            }
        }
    }


    /// <summary>
    /// Refreshes the account's catalogue with six sequential GETs: live, movie and series streams
    /// first, then live, movie and series categories. StartCoroutine runs a coroutine up to its
    /// first yield, so each stream branch stores its list before the call returns. The lists are
    /// therefore ready when the category coroutines call Init. The first failed status stops the
    /// sequence, and exceptions propagate to GetUserChannels.
    /// </summary>
    async Task ChannelAPI(string userName, string userPassword, string baseUrl)
    {
        this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
        // Cleared here and set to true only at the end of Processjson_ServerAPI's save path, so
        // other code can tell when a refresh has finished.
        GameController.Instance.IsUpdationCompleted = false;
        UpdateDdialog = MaterialUI.DialogManager.ShowProgressLinear(this.gameObject.GetComponent<Language>().RefreshLoaderPopup, this.gameObject.GetComponent<Language>().RefreshLoaderPopupHeader, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false);
        // Stored in the field, so the address persists after this call.
        BaseURL = baseUrl;
        string credentials = "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword);
        string url_live_categories = BaseURL + "/" + channelApi + credentials + live_categories;
        string url_movie_categories = BaseURL + "/" + channelApi + credentials + movie_categories;
        string url_series_categories = BaseURL + "/" + channelApi + credentials + series_categories;
        string url_Live_Stream = BaseURL + "/" + channelApi + credentials + live_StreamAPI;
        string url_movie_Stream = BaseURL + "/" + channelApi + credentials + movie_StreamAPI;
        string url_series_Stream = BaseURL + "/" + channelApi + credentials + series_StreamAPI;

        var _client = new HttpClient();
        var liveStream = await _client.GetAsync(url_Live_Stream);

        if (liveStream.IsSuccessStatusCode)
        {
            var resp = await liveStream.Content.ReadAsStringAsync();
            // Removes only exact Environment.NewLine sequences; other line endings in the body
            // remain.
            resp = resp.Replace(Environment.NewLine, string.Empty);
            // Blank bodies skip parsing, so the previous list stays as it was.
            if (!string.IsNullOrWhiteSpace(resp)) 
              StartCoroutine(Processjson_ServerAPI(resp, "Live_Stream"));
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + liveStream.ReasonPhrase);
            // Each failure sets the auto-update stamp back to yesterday, so the next InstallEPG
            // check treats the data as out of date. StopAllCoroutines also halts any parse
            // coroutines already running on this component, including category Init loops from
            // earlier requests.
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            StopAllCoroutines();
            return;
        }
        var vodStream = await _client.GetAsync(url_movie_Stream);
        if (vodStream.IsSuccessStatusCode)
        {
            var resp = await vodStream.Content.ReadAsStringAsync();
            resp = resp.Replace(Environment.NewLine, string.Empty);
            if (!string.IsNullOrWhiteSpace(resp))
                StartCoroutine(Processjson_ServerAPI(resp, "Movie_Stream"));
          
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + vodStream.ReasonPhrase);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            StopAllCoroutines();
            return;
        }
        var seriesStream = await _client.GetAsync(url_series_Stream);
        if (seriesStream.IsSuccessStatusCode)
        {
            var resp = await seriesStream.Content.ReadAsStringAsync();
            resp = resp.Replace(Environment.NewLine, string.Empty);
            // A series reply that contains "user_info" is not passed to the parser, so only a body
            // without that text is read as the series list.
            if (!string.IsNullOrWhiteSpace(resp) &&!resp.Contains("user_info"))
                StartCoroutine(Processjson_ServerAPI(resp, "Series_Stream"));
           
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + seriesStream.ReasonPhrase);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            StopAllCoroutines();
            return;
        }
        var liveCat = await _client.GetAsync(url_live_categories);
        if (liveCat.IsSuccessStatusCode)
        {
            var resp = await liveCat.Content.ReadAsStringAsync();
            resp = resp.Replace(Environment.NewLine, string.Empty);
            if (!string.IsNullOrWhiteSpace(resp))
                StartCoroutine(Processjson_ServerAPI(resp, "Live_Cat"));
           
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + liveCat.ReasonPhrase);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            StopAllCoroutines();
            return;
        }
        var movieCat = await _client.GetAsync(url_movie_categories);
        if (movieCat.IsSuccessStatusCode)
        {
            var resp = await movieCat.Content.ReadAsStringAsync();
            resp = resp.Replace(Environment.NewLine, string.Empty);
            if (!string.IsNullOrWhiteSpace(resp))
                StartCoroutine(Processjson_ServerAPI(resp, "Movie_Cat"));
           
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + movieCat.ReasonPhrase);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            StopAllCoroutines();
            return;
        }
        var seriesCat = await _client.GetAsync(url_series_categories);
        if (seriesCat.IsSuccessStatusCode)
        {
            var resp = await seriesCat.Content.ReadAsStringAsync();
            resp = resp.Replace(Environment.NewLine, string.Empty);
            // Series_Cat is the only category branch that continues past the switch into the save
            // and favourites code. If this reply is skipped, that part of Processjson_ServerAPI
            // does not run in this refresh.
            if (!string.IsNullOrWhiteSpace(resp)&&!resp.Contains("user_info"))
                StartCoroutine(Processjson_ServerAPI(resp, "Series_Cat"));
            
        }
        else
        {
            UpdateDdialog.Hide();
            ToastManager.Show("LiveTv Error", 2.0f, Color.white, Color.black, 36);
            Debug.Log("LiveTv " + seriesCat.ReasonPhrase);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-1).ToString());
            // Last step of the sequence, so no return is needed here.
            StopAllCoroutines();
        }


    }

    /// <summary>
    /// Parses one reply into GameController.Instance.CurrentUserChannels, chosen by the type string
    /// that ChannelAPI passes. Stream branches and the live and movie category branches end with
    /// yield break. Only Series_Cat falls through to the shared tail, which saves the catalogue,
    /// rebuilds the favourites category from the stored favourites, prunes recent-watch entries and
    /// finishes the refresh dialog.
    /// </summary>
    IEnumerator Processjson_ServerAPI(string jsonString, string type)
    {
        if (type == "Live_Stream")
        {
            GameController.Instance.CurrentUserChannels.available_channels_LiveStream.Clear();
            // The Clear on the old list is followed by replacing the reference with a newly parsed
            // list.
            GameController.Instance.CurrentUserChannels.available_channels_LiveStream = JsonMapper.ToObject<List<AvailableChannel>>(jsonString);
            yield break;
        }
        else if (type == "Movie_Stream")
        {
            GameController.Instance.CurrentUserChannels.available_channele_Movie.Clear();
            GameController.Instance.CurrentUserChannels.available_channele_Movie = JsonMapper.ToObject<List<AvailableChannel>>(jsonString);
            yield break;
        }
        else if (type == "Series_Stream")
        {
            // Filled by hand from LitJson nodes instead of JsonMapper mapping, so each field can
            // be read with its own null handling.
            GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Clear();

            GameController.Instance.Default_availableSeries.Clear();
            JsonData j = JsonMapper.ToObject(jsonString);
            for (int i = 0; i < j.Count; i++)
            {
                AvailableChannel_Stream a = new AvailableChannel_Stream();
                // num is read as text and parsed, so it must hold digits. series_id is cast
                // straight from the JSON value.
                a.num  = int.Parse(j[i]["num"].ToString());
                if (j[i]["name"]!=null)
                    a.name = j[i]["name"].ToString();
                else
                 a.name = null;

                // The series list always stores a null stream_type.
                a.stream_type = null;

                if (j[i]["series_id"] != null)
                    a.series_id = (int)j[i]["series_id"];
                else
                    a.series_id =0;
                
                if ( j[i]["cover"] != null)
                    a.cover = j[i]["cover"].ToString();
                else
                    a.cover = null;

                if (j[i]["plot"] != null)
                    a.plot = j[i]["plot"].ToString();
                else
                    a.plot = null;

                if (j[i]["cast"] != null)
                    a.cast = j[i]["cast"].ToString();
                else
                    a.cast = null;

                if (j[i]["director"] != null)
                    a.director = j[i]["director"].ToString();
                else
                    a.director = null;
                if (j[i]["genre"] != null)
                    a.genre = j[i]["genre"].ToString();
                else
                    a.genre = null;

                if (j[i]["releaseDate"] != null)
                    a.releaseDate = j[i]["releaseDate"].ToString();
                else
                    a.releaseDate = null;

                if (j[i]["last_modified"] != null)
                    a.last_modified = j[i]["last_modified"].ToString();
                else
                    a.last_modified =null;

                if (j[i]["rating"] != null)
                    a.rating = j[i]["rating"].ToString();
                else
                    a.rating = null;

                // These Contains checks look at the whole reply, not the current item. If any item
                // mentions backdrop_path, every item gets a list, which stays empty when the
                // item's value is missing, not an array, or empty. If no item mentions it, the
                // field is null.
                if (jsonString.Contains("backdrop_path"))
                {
                    a.backdrop_path = new List<string>();
                    if (j[i]["backdrop_path"] != null && j[i]["backdrop_path"].IsArray && j[i]["backdrop_path"].Count > 0)
                    {
                        
                        foreach (var element in j[i]["backdrop_path"])
                        {
                            if(element!=null)
                             a.backdrop_path.Add(element.ToString());
                        }
                    }
                }
                else a.backdrop_path = null;

                if (jsonString.Contains("youtube_trailer"))
                {
                    if (j[i]["youtube_trailer"] != null)
                        a.youtube_trailer = j[i]["youtube_trailer"].ToString();
                    else
                        a.youtube_trailer = null;
                }
                else a.youtube_trailer = null;

                if (jsonString.Contains("episode_run_time"))
                {
                    if (j[i]["episode_run_time"] != null)
                        a.episode_run_time = j[i]["episode_run_time"].ToString();
                    else
                        a.episode_run_time = null;
                }
                else
                    a.episode_run_time = null;

                if (jsonString.Contains("category_id"))
                {
                    if (j[i]["category_id"] != null)
                        a.category_id = j[i]["category_id"].ToString();
                    else
                        a.category_id = null;
                }
                else
                    a.category_id = null;

                GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Add(a);
            }
            // Assigns the reference and does not copy, so the default series list and the current
            // series list are the same object from here on.
            GameController.Instance.Default_availableSeries = GameController.Instance.CurrentUserChannels.available_channels_SeriesStream;
            yield break;
        }
        else
        {
            if (type == "Live_Cat")
            {
                // A quote right after category_id means the ids arrive as JSON strings and map
                // directly onto Categories. Otherwise the ids are numeric, go through TempLive,
                // and are turned into text. For example, {"category_id":5} becomes category_id
                // "5".
                if (jsonString.Contains("category_id\":\""))
                   
                {

                    GameController.Instance.CurrentUserChannels.categories_LiveStream = JsonMapper.ToObject<List<Categories>>(jsonString);

                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_LiveStream.Clear();
                    List<TempLive> LiveCat= JsonMapper.ToObject<List<TempLive>>(jsonString);
                    for (int i = 0; i < LiveCat.Count; i++)
                    {
                        Categories categories = new Categories();
                        categories.category_id = LiveCat[i].category_id.ToString();
                        categories.category_name = LiveCat[i].category_name;
                        categories.parent_id = LiveCat[i].parent_id;
                        GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(categories);
                    }

                }
                // Index 0 is always the FAV category and the last index is an UNCATEGORIES
                // category with a null id. The favourites code below relies on index 0.
                GameController.Instance.CurrentUserChannels.categories_LiveStream.Insert(0, new Categories("FAV", "FAVOURITES", 0));
                GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(new Categories(null, "UNCATEGORIES", 0));
                for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_LiveStream.Count; i++)
                {
                    // Init receives the full stream list for every category. Yielding after each
                    // Init spreads the work over frames, one category per frame.
                    GameController.Instance.CurrentUserChannels.categories_LiveStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_LiveStream);
                    yield return true;
                }
                // The default live category list and the current one become the same list object.
                GameController.Instance.Default_categories_LiveStream = GameController.Instance.CurrentUserChannels.categories_LiveStream;
                yield break;
            }
            else if (type == "Movie_Cat")
            {
                if (jsonString.Contains("category_id\":\""))
                {

                    // String ids map directly here, as in the live branch; numeric ids go through
                    // TempMovSer below.
                    GameController.Instance.CurrentUserChannels.categories_Movie = JsonMapper.ToObject<List<Categories>>(jsonString);

                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_Movie.Clear();
                    List<TempMovSer>MovCat= JsonMapper.ToObject<List<TempMovSer>>(jsonString);
                    for (int i = 0; i < MovCat.Count; i++)
                    {
                        Categories categories = new Categories();
                        categories.category_id = MovCat[i].category_id.ToString();
                        categories.category_name = MovCat[i].category_name;
                        categories.parent_id = MovCat[i].parent_id;
                        GameController.Instance.CurrentUserChannels.categories_Movie.Add(categories);
                    }

                }
                GameController.Instance.CurrentUserChannels.categories_Movie.Insert(0, new Categories("FAV", "FAVOURITES", 0));
                GameController.Instance.CurrentUserChannels.categories_Movie.Add(new Categories(null, "UNCATEGORIES", 0));
                for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_Movie.Count; i++)
                {
                    // Movie categories are initialised against the movie stream list that the
                    // Movie_Stream branch stored earlier in the refresh.
                    GameController.Instance.CurrentUserChannels.categories_Movie[i].Init(GameController.Instance.CurrentUserChannels.available_channele_Movie);
                    yield return true;
                }
                GameController.Instance.Default_AvailableMovCat = GameController.Instance.CurrentUserChannels.categories_Movie;
                yield break;
            }
            else if (type == "Series_Cat")
            {
                if (jsonString.Contains("category_id\":\""))
                {
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream = JsonMapper.ToObject<List<Categories>>(jsonString);
                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream.Clear();
                    List<TempMovSer> SeriesCat= JsonMapper.ToObject<List<TempMovSer>>(jsonString);
                    for (int i = 0; i < SeriesCat.Count; i++)
                    {
                        Categories categories = new Categories();
                        categories.category_id = SeriesCat[i].category_id.ToString();
                        categories.category_name = SeriesCat[i].category_name;
                        categories.parent_id = SeriesCat[i].parent_id;
                        GameController.Instance.CurrentUserChannels.categories_SeriesStream.Add(categories);
                    }

                }
                // Same FAV-first and UNCATEGORIES-last layout as the live and movie lists.
                GameController.Instance.CurrentUserChannels.categories_SeriesStream.Insert(0, new Categories("FAV", "FAVOURITES", 0));
                GameController.Instance.CurrentUserChannels.categories_SeriesStream.Add(new Categories(null, "UNCATEGORIES", 0));
                for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_SeriesStream.Count; i++)
                {
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_SeriesStream);
                    yield return true;
                }
                GameController.Instance.Default_AvailableSeriesCat = GameController.Instance.CurrentUserChannels.categories_SeriesStream;
            }

        }
        // Reached only from Series_Cat. The tail waits five seconds and then saves the current
        // catalogue under username + server_info.url, replacing any entry already stored under
        // that key.
        yield return new WaitForSeconds(5.0f);
        Dictionary<string, ServerAPIDATA> channelInfo = DataHandler.GetChannelInfo();

        if (channelInfo.ContainsKey(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url))
        {
            channelInfo[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentUserChannels;
        }
        else
        {
            channelInfo.Add(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url, GameController.Instance.CurrentUserChannels);
        }
        // Keeps a live favourite only while its stream_id still exists in the new stream list, and
        // adds it to the FAV category. The i-- after a removal makes the loop look at the item
        // that moved into slot i. For example, with [A, B, C] and B gone, B is removed at i = 1, i
        // drops to 0, and the loop continues with C at i = 1.
        for (int i = 0; i < GameController.Instance.CurrentFavData.FavLive.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channels_LiveStream.Find(x => x.stream_id == GameController.Instance.CurrentFavData.FavLive[i].stream_id) != null)
            {
                GameController.Instance.CurrentUserChannels.categories_LiveStream[0].availableChannel.Add(GameController.Instance.CurrentFavData.FavLive[i]);
            }
            else
            {
                GameController.Instance.CurrentFavData.FavLive.Remove(GameController.Instance.CurrentFavData.FavLive[i]);
                i--;
            }
        }
        // Movie favourites follow the same rule and are matched on stream_id against the movie
        // list.
        for (int i = 0; i < GameController.Instance.CurrentFavData.FavMovies.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channele_Movie.Find(x => x.stream_id == GameController.Instance.CurrentFavData.FavMovies[i].stream_id) != null)
            {
                GameController.Instance.CurrentUserChannels.categories_Movie[0].availableChannel.Add(GameController.Instance.CurrentFavData.FavMovies[i]);
            }
            else
            {
                GameController.Instance.CurrentFavData.FavMovies.Remove(GameController.Instance.CurrentFavData.FavMovies[i]);
                i--;
            }
        }
        // Series favourites are matched on series_id instead, and go into the FAV category's
        // availableChannel_Stream list.
        for (int i = 0; i < GameController.Instance.CurrentFavData.FavSeries.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Find(x => x.series_id == GameController.Instance.CurrentFavData.FavSeries[i].series_id) != null)
            {
                GameController.Instance.CurrentUserChannels.categories_SeriesStream[0].availableChannel_Stream.Add(GameController.Instance.CurrentFavData.FavSeries[i]);
            }
            else
            {
                GameController.Instance.CurrentFavData.FavSeries.Remove(GameController.Instance.CurrentFavData.FavSeries[i]);
                i--;
            }
        }
        // Recently watched movies are pruned the same way, but they are not added to any category.
        for (int i = 0; i < GameController.Instance.CurrentFavData.RecentWatchMovies.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channele_Movie.Find(x => x.stream_id == GameController.Instance.CurrentFavData.RecentWatchMovies[i].MovieStreamid) == null)
            {
                GameController.Instance.CurrentFavData.RecentWatchMovies.Remove(GameController.Instance.CurrentFavData.RecentWatchMovies[i]);
                i--;
            }
        }
        for (int i = 0; i < GameController.Instance.CurrentFavData.RecentWatchEpisode.Count; i++)
        {
            // Episodes are pruned only when available_episodes is not empty; it holds just the
            // episodes of the last series that GetEpisode loaded. An episode is matched by
            // comparing its SeriesStreamid, as text, with the episode id.
            if (GameController.Instance.CurrentUserChannels.available_episodes.Count > 0 && GameController.Instance.CurrentUserChannels.available_episodes.Find(x => x.id == GameController.Instance.CurrentFavData.RecentWatchEpisode[i].SeriesStreamid.ToString()) == null)
            {
                GameController.Instance.CurrentFavData.RecentWatchEpisode.Remove(GameController.Instance.CurrentFavData.RecentWatchEpisode[i]);
                i--;
            }
        }
        DataHandler.SaveUsers_ChannelInfo(channelInfo);



       
        // The indexer adds or replaces the entry, so an account without stored favourites gets one
        // here.
        Dictionary<string, FAVDATA> favInfo = DataHandler.GetFavInfo();
        favInfo[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentFavData;
        DataHandler.SaveFav(favInfo);


        yield return new WaitForSeconds(1.0f);
        // The dialog closes and the stamp moves to now only after all saves, so a refresh that
        // fails earlier leaves the stamp from the failure branch.
        UpdateDdialog.Hide();


        ToastManager.Show(this.gameObject.GetComponent<Language>().RefreshSuccessToastPopup, 2.0f, Color.white, Color.black, 36);
        PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.ToString());
        GameController.Instance.IsUpdationCompleted = true;

    }




    /// <summary>
    /// Fetches details for one movie using the active account's credentials and server. The reply
    /// is handed to Processjson_MovieInfo, and failures hide the progress bar and show a toast.
    /// </summary>
    public async void Movie_Info(string streamId)
    {
       
        string url = CreateURL();
        // The vod_id is escaped like the credentials, so callers pass the raw id text.
        string url_movieInfo = url + "/" + loginApi + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "&action=get_vod_info&vod_id=" + Uri.EscapeDataString(streamId);

       

        try
        {
            var _client = new HttpClient();
            var result = await _client.GetAsync(url_movieInfo);

            if (result.IsSuccessStatusCode)
            {
                var resp = await result.Content.ReadAsStringAsync();
                Processjson_MovieInfo(resp);
            }
            else
            {
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                ToastManager.Show(result.ReasonPhrase, 2.0f, Color.white, Color.black, 36);
                Debug.Log(result.ReasonPhrase);
            }
        }
        catch (Exception e)
        {
            GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
        }
    }

    /// <summary>
    /// Fills currentMovieInfo with JsonUtility, notifies GameController, and then hides the
    /// progress bar that the caller showed.
    /// </summary>
    private void Processjson_MovieInfo(string jsonString)
    {
        GameController.Instance.currentMovieInfo = JsonUtility.FromJson<Movie_INFO>(jsonString);
        GameController.Instance.Call_MovieInfoGetSuccesFully();
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);

    }


    /// <summary>
    /// Empties the episode and season lists before the request, so screens reading them see empty
    /// lists until the reply arrives.
    /// </summary>
    public  void CallSeriesInfo(string seriesID)
    {
        GameController.Instance.CurrentUserChannels.available_episodes.Clear();
        GameController.Instance.CurrentUserChannels.categories_Seasons.Clear();
         // GetEpisode is async void, so this method returns before any episode data exists.
         GetEpisode(seriesID);
    }
    /// <summary>
    /// Requests one series' season and episode data from the active server. A success goes to
    /// Processjson_SeriesEpisode, and a failure hides the progress bar and shows a toast.
    /// </summary>
    public async void GetEpisode(string seriesID)
    {
        string url = CreateURL();
        string Url_Episode = url + "/" + loginApi + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + Series_EpisodeAPI + Uri.EscapeDataString(seriesID);
       
        try
        {
            var _client = new HttpClient();
            var result = await _client.GetAsync(Url_Episode);

            if (result.IsSuccessStatusCode)
            {
                var resp = await result.Content.ReadAsStringAsync();
                Processjson_SeriesEpisode(resp);
            }
            else
            {
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                ToastManager.Show(result.ReasonPhrase, 2.0f, Color.white, Color.black, 36);
                Debug.Log(result.ReasonPhrase);
            }
        }
        catch (Exception e)
        {
            GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
        }
    }
    /// <summary>
    /// Rebuilds available_episodes and categories_Seasons from a reply whose "episodes" node holds
    /// one group per season. Each group becomes a season category named after the season of its
    /// last episode. For example, a group whose last episode has season 2 gives id "2" and the name
    /// "SEASON 2". A reply without "episodes" leaves both lists empty.
    /// </summary>
    private void Processjson_SeriesEpisode(string jsonString)
    {
        GameController.Instance.CurrentUserChannels.available_episodes.Clear();
        GameController.Instance.CurrentUserChannels.categories_Seasons.Clear();


        JsonData j = JsonMapper.ToObject(jsonString);
        if (j.Keys.Contains("episodes"))
        {
            for (int i = 0; i < j["episodes"].Count; i++)
            {
                // Sized by the number of season groups and indexed by group i. Slot i is
                // overwritten by each episode in turn, so after the inner loop it holds the
                // group's last episode.
                Episode[] episodes = new Episode[j["episodes"].Count];

                for (int k = 0; k < j["episodes"][i].Count; k++)
                {
                    Episode ep = new Episode();
                    // These Contains checks test the whole reply text, so a key present anywhere
                    // counts for every episode. The per-episode null check then decides the actual
                    // value.
                    if (jsonString.Contains("id"))
                    {
                        if (j["episodes"][i][k]["id"] != null)
                            ep.id = j["episodes"][i][k]["id"].ToString();
                        else
                            ep.id = null;
                    }
                    else ep.id = null;
                    if (jsonString.Contains("episode_num"))
                    {
                        if (j["episodes"][i][k]["episode_num"] != null)
                            ep.episode_num = Convert.ToInt32(j["episodes"][i][k]["episode_num"].ToString());
                        else
                            ep.episode_num = 0;
                    }
                    else ep.episode_num = 0;
                    if (jsonString.Contains("title"))
                    {
                        if (j["episodes"][i][k]["title"] != null)
                            ep.title = j["episodes"][i][k]["title"].ToString();
                        else
                            ep.title = null;
                    }
                    else ep.title = null;
                    if (jsonString.Contains("container_extension"))
                    {
                        if (j["episodes"][i][k]["container_extension"] != null)
                            ep.container_extension = j["episodes"][i][k]["container_extension"].ToString();
                        else
                            ep.container_extension = null;
                    }
                    else ep.container_extension = null;
                    if (jsonString.Contains("custom_sid"))
                    {
                        if (j["episodes"][i][k]["custom_sid"] != null)
                            ep.custom_sid = j["episodes"][i][k]["custom_sid"].ToString();
                        else
                            ep.custom_sid = null;
                    }
                    else ep.custom_sid = null;
                    // "added" is parsed only when its text is non-empty, so a missing or empty
                    // value becomes 0. Non-numeric text would make int.Parse throw.
                    if (!string.IsNullOrEmpty(j["episodes"][i][k]["added"]?.ToString()))
                    {
                        if (j["episodes"][i][k]["added"] != null)
                            ep.added = int.Parse(j["episodes"][i][k]["added"].ToString());
                        else
                            ep.added = 0;
                    }
                    else
                        ep.added = 0;
                    if (jsonString.Contains("season"))
                    {
                        // The season is cast straight from the JSON value, so it must be numeric
                        // in the reply.
                        if (j["episodes"][i][k]["season"] != null)
                            ep.season = (int)j["episodes"][i][k]["season"];
                        else
                            ep.season = 0;
                    }
                    else ep.season = 0;
                    if (jsonString.Contains("direct_source"))
                    {
                        if (j["episodes"][i][k]["direct_source"] != null)
                            ep.direct_source = j["episodes"][i][k]["direct_source"].ToString();
                        else
                            ep.direct_source = null;
                    }
                    else ep.direct_source = null;
                    episodes[i] = ep;
                    GameController.Instance.CurrentUserChannels.available_episodes.Add(ep);
                }
                GameController.Instance.CurrentUserChannels.categories_Seasons.Add(new Categories(episodes[i].season.ToString(), "SEASON " + episodes[i].season.ToString(), 0));
            }

        }
      

        

        for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_Seasons.Count; i++)
        {
            // Each season category gets the full episode list through Init.
            GameController.Instance.CurrentUserChannels.categories_Seasons[i].Init(GameController.Instance.CurrentUserChannels.available_episodes);
        }
        // The default season list becomes the same object as the current one.
        GameController.Instance.Default_AvailableSessionCat = GameController.Instance.CurrentUserChannels.categories_Seasons;


        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);

        // When the series info screen flag is set, the episode panel opens only if at least one
        // episode was parsed. When the flag is clear, GameController is notified instead. When the
        // flag is set and there are no episodes, only the progress bar is hidden.
        if (GameController.Instance.blnShowSeriesnfo && GameController.Instance.CurrentUserChannels.available_episodes.Count > 0)
        {
            GameController.Instance.ScreenHandlerInstance.OpenCatergotyListPanel("Episode");

        }
        else if (!GameController.Instance.blnShowSeriesnfo)
            GameController.Instance.Call_SeriesInfoGetSuccesFully();
    }

    /// <summary>
    /// Server base of the account from the latest login reply, used right after login before that
    /// account becomes the active user.
    /// </summary>
    string CreateClientUrl()
    {
        return logininfo.server_info.serverurl;
    }

    /// <summary>
    /// Server base of the active account, used by every request made after login.
    /// </summary>
    string CreateURL()
    {
        return GameController.Instance.CurrentUserData.server_info.serverurl;
    }

    /// <summary>
    /// Adds an UNCATEGORIES category at the end of the live categories and initialises it with what
    /// remains of the given list after the removal loops.
    /// </summary>
    private void FindNonCategoryChannel(List<AvailableChannel> channels)
    {
        for (int k = 0; k < GameController.Instance.CurrentUserChannels.categories_LiveStream.Count; k++)
        {
            for (int i = 0; i < channels.Count; i++)
            {
                channels.RemoveAt(i);
            }
        }

        GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(new Categories(null, "UNCATEGORIES", 0));
        GameController.Instance.CurrentUserChannels.categories_LiveStream[GameController.Instance.CurrentUserChannels.categories_LiveStream.Count - 1].Init(channels);
    }



    /// <summary>
    /// Stops live playback and returns to the dashboard. While auto-update is 0 (GetInt also
    /// returns 0 when the key is missing), a stamp at least one whole day old sends the user to
    /// ScreenHandler.CheckUpdation instead of loading the guide. For example, a stamp from 30 hours
    /// ago gives Days = 1, so the update path is taken.
    /// </summary>
    public void InstallEPG()
    {
        GameController.Instance.UMP_Live.CancelInvoke("Reconnect");
        GameController.Instance.UMP_Live.Stop();
        GameController.Instance.ScreenHandlerInstance.ShowDashBoard();
        if (PlayerPrefs.GetInt("PlayerChannelAutoUpdate") == 0)
        {

            // The stamp is stored with DateTime.ToString and read back with DateTime.Parse, both
            // using the current culture.
            int daysSinceUpdate = (DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("ChannelAutoUpdate"))).Days;
            if (daysSinceUpdate >= 1)
            {
                GameController.Instance.ScreenHandlerInstance.CheckUpdation(true, true);
                return;
            }

        }
        Epg();
    }

    /// <summary>
    /// Shows the guide dialog, deletes the stored guide file, downloads the XML guide for the
    /// active account and passes the text to Process_Epg. Failure branches close the dialog; on
    /// success Process_Epg closes it.
    /// </summary>
    public async void Epg()
    {
        EpgLoaderDialog = MaterialUI.DialogManager.ShowProgressLinear(this.gameObject.GetComponent<Language>().EpgLoader, this.gameObject.GetComponent<Language>().EpgPopupHeader, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false);
        GameController.Instance.DeleteEpgBinFile();
        string url = CreateURL();
        string url_EPG = url + "/" + EPG_Api + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password);

        try
        {
            var _client = new HttpClient();
            var epg = await _client.GetAsync(url_EPG);

            if (epg.IsSuccessStatusCode)
            {

                var resp = await epg.Content.ReadAsStringAsync();
                Process_Epg(resp);
            }
            else
            {
                EpgLoaderDialog.Hide();
                ToastManager.Show(epg.ReasonPhrase, 2.0f, Color.white, Color.black, 36);

                Debug.Log(epg.ReasonPhrase);
            }
        }
        catch (Exception e)
        {
            EpgLoaderDialog.Hide();
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
        }

    }


    /// <summary>
    /// Parses the guide XML into CurrentEPGData.epgProgramme, saves it under the account key, moves
    /// the auto-update stamp to now and reports the programme count. Any exception, including a
    /// parse error, is shown as a toast and the dialog is closed.
    /// </summary>
    private void Process_Epg(string xmlString)
    {
        try
        {
            if (GameController.Instance.CurrentEPGData != null)
            {
                // Clears the old programmes before parsing. If CurrentEPGData is null, this clear
                // is skipped.
                GameController.Instance.CurrentEPGData.epgProgramme.Clear();
            }
            // A reply without any programme element skips parsing but is still saved below, with
            // an empty programme list.
            if (xmlString.Contains("</programme>"))
            {
                // Cuts the text at the last closing programme tag and closes the document with
                // "</programme></tv>", so anything after the last programme is dropped. This fixes
                // the root element as tv.
                xmlString = xmlString.Remove(xmlString.LastIndexOf("</programme>")) + "</programme></tv>";
                XmlDocument xmlDoc = new XmlDocument(); // Create an XML document object
                // A null XmlResolver stops XmlDocument from loading external DTDs or entities
                // while parsing.
                xmlDoc.XmlResolver = null;

                xmlDoc.LoadXml(xmlString); // Load the XML document from the string
                XmlNodeList keywordList = xmlDoc.SelectNodes("tv/programme");
                for (int i = 0; i < keywordList.Count; i++)
                {
                    programme p = new programme();
                    // Channel, start, stop and title are read without null checks, so a programme
                    // missing any of them throws into the catch. Only desc is optional.
                    p.channel = keywordList[i].SelectSingleNode("@channel").Value;
                    p.start = keywordList[i].SelectSingleNode("@start").Value;
                    p.stop = keywordList[i].SelectSingleNode("@stop").Value;
                    p.title = keywordList[i].SelectSingleNode("title").InnerText;
                    p.desc = keywordList[i].SelectSingleNode("desc")?.InnerText;
                    GameController.Instance.CurrentEPGData.epgProgramme.Add(p);
                }
            }

            Dictionary<string, EPGDATA> epgInfo = DataHandler.GetEpgInfo();
            // Dictionary.Add requires the key to be absent; if the account already has a saved
            // guide under this key, it throws into the catch below.
            epgInfo.Add(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url, GameController.Instance.CurrentEPGData);
            DataHandler.SaveEPG(epgInfo);
            Debug.Log(GameController.Instance.CurrentEPGData.epgProgramme.Count);
            PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.ToString());
            EpgLoaderDialog.Hide();
            ToastManager.Show(this.gameObject.GetComponent<Language>().EpgSuccessToast + " - " + GameController.Instance.CurrentEPGData.epgProgramme.Count, 2.0f, Color.white, Color.black, 36);
        }
        catch (Exception e)
        {
            ToastManager.Show(e.Message + " Please delete cache and try again!", 2.0f, Color.white, Color.black, 36);
            EpgLoaderDialog.Hide();
        }
    }

    /// <summary>
    /// Shows the progress bar and then starts the catch-up request for one stream.
    /// </summary>
    public void InstallCatchup(int streamid,string name)
    {
        this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(true);
        Catchup(streamid,name);
    }


    /// <summary>
    /// Requests the catch-up table for a stream from the active server and passes the raw reply,
    /// the stream id and the name to ScreenHandler.CreateCatchupDateList as a coroutine. This
    /// method hides the progress bar only on failure; on success it is left as is.
    /// </summary>
    public async void Catchup(int streamid,string name)
    {

        string url = CreateURL();


        // Script path and action are written out in full here instead of using loginApi. The
        // numeric stream id is appended without escaping.
        string url_catch = url + "/player_api.php?username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "&action=get_simple_data_table&stream_id=" + streamid;
       

        Debug.Log("Catchup stream_id=" + streamid);

        try
        {
            var _client = new HttpClient();
            var catchup = await _client.GetAsync(url_catch);



            if (catchup.IsSuccessStatusCode)
            {
                var resp = await catchup.Content.ReadAsStringAsync();

                StartCoroutine(GameController.Instance.ScreenHandlerInstance.CreateCatchupDateList(resp,streamid,name));
            }
            else
            {
                ToastManager.Show(catchup.ReasonPhrase, 2.0f, Color.white, Color.black, 36);
                Debug.Log(catchup.ReasonPhrase);
                this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
            }
        }
        catch (Exception e)
        {
            ToastManager.Show(e.Message, 2.0f, Color.white, Color.black, 36);
            this.gameObject.GetComponent<UIController>().ProgressBar.SetActive(false);
        }


    }

}
