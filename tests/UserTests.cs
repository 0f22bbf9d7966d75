/*
 * Tests of the login and saved-user flows that drive the app through Run command strings, then
 * wait on toast and dialog lines in Output and check the scene, DataHandler's saved users, lists,
 * favourites and EPG, and the "Portal" player pref. Several tests call LoginDemo and then Start to
 * begin a new run over the saved data. StopPanel is used so that the next request finds no server
 * and must fail with "Connection refused".
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UserTests : PlayerTest
{
    [Fact]
    public void AddingAUserSavesHimAndDownloadsHisLists()
    {
        Run("login " + Url + " demo demo");
        WaitForOutput("[toast] User added");
        // The refresh dialog line is checked only after the user-added toast, so it must already
        // be in Output by then.
        Assert.Contains("[dialog] Refresh: ", Output);
        WaitForOutput("[toast] Channels refreshed successfully");
        Assert.True(DataHandler.GetUsersdata().ContainsKey(DemoKey));
        // The demo panel serves three movies for this account.
        Assert.Equal(3, DataHandler.GetChannelInfo()[DemoKey].available_channele_Movie.Count);
        Assert.Equal(DemoKey, PlayerPrefs.GetString("Portal"));
        Assert.True(Scene.UI.LoginBTN.interactable);
        Assert.NotNull(GameObject.Find("DashBoard"));
    }

    [Fact]
    public void AFailedLoginToastsWhyAndFreesTheButton()
    {
        // Each case holds URL, username, password and the expected toast text; the last case
        // points at a path the panel does not serve.
        string[][] cases =
        {
            new[] { Url, "demo", "wrong", "Invalid username or password" },
            new[] { Url, "old", "old", "Your account has expired" },
            new[] { Url, "blocked", "blocked", "Account disabled" },
            new[] { Url + "/nothing", "demo", "demo", "Not Found" },
        };
        foreach (string[] login in cases)
        {
            Run("login " + login[0] + " " + login[1] + " " + login[2]);
            WaitForOutput("[toast] " + login[3]);
            // After every failure the button and progress bar must be back to idle, so each case
            // starts from a usable form.
            Assert.True(Scene.UI.LoginBTN.interactable);
            Assert.False(Scene.UI.ProgressBar.activeSelf);
        }
        StopPanel();
        Run("login " + Url + " demo demo");
        WaitForOutput("[toast] Connection refused");
        Assert.True(Scene.UI.LoginBTN.interactable);
        Assert.False(Scene.UI.ProgressBar.activeSelf);
        // No failed attempt, including the refused one, may leave a saved user behind.
        Assert.Empty(DataHandler.GetUsersdata());
    }

    [Fact]
    public void ANewRunShowsACardPerSavedUserAndMarksThePortalUser()
    {
        LoginDemo();
        // The same account is added again under the localhost host name, giving two saved users;
        // LoginDemo already produced one refreshed toast, so this waits for a second.
        Run("open LoginPanel", "login http://localhost:" + Port + " demo demo");
        WaitForOutput("[toast] Channels refreshed successfully", 2);
        Start();
        // Only the second card, the user whose login last set the "Portal" pref, carries
        // LoginImage.
        Assert.Contains("UserListPanel\n  UserCard(Clone)\n    nickname_text: Developer\n    Url_txt: 127.0.0.1\n    userName_text: demo\n" +
            "  UserCard(Clone)\n    nickname_text: Developer\n    Url_txt: localhost\n    userName_text: demo\n    LoginImage\n", Show());
    }

    [Fact]
    public void ASavedUserLogsInWithHisSavedListsUnlessDisabled()
    {
        LoginDemo();
        Start();
        // "user 1" picks the first saved card; with lists already saved it reaches the dashboard
        // without a refresh dialog.
        Run("user 1");
        WaitFor(() => GameObject.Find("DashBoard") != null);
        Assert.False(Scene.UI.ProgressBar.activeSelf);
        Assert.Equal(3, Scene.Game.CurrentUserChannels.available_channels_LiveStream.Count);
        Assert.DoesNotContain("[dialog]", Output);

        // Marking the saved panel account Disabled makes the next card login fail with a toast and
        // no dashboard.
        File.WriteAllText(PanelData, File.ReadAllText(PanelData).Replace("\"status\": \"Active\"", "\"status\": \"Disabled\""));
        Start();
        Run("user 1");
        WaitForOutput("[toast] Your account is disabled");
        Assert.False(Scene.UI.ProgressBar.activeSelf);
        Assert.Null(GameObject.Find("DashBoard"));

        // Banned is not one of the statuses checked above, so the panel's welcome message is
        // toasted instead; this reuses the same run without Start.
        File.WriteAllText(PanelData, File.ReadAllText(PanelData).Replace("\"status\": \"Disabled\"", "\"status\": \"Banned\""));
        Run("user 1");
        WaitForOutput("[toast] Welcome to the demo panel");

        // With the panel stopped, the card login fails and still hides the progress bar.
        StopPanel();
        Run("user 1");
        WaitForOutput("[toast] Connection refused");
        Assert.False(Scene.UI.ProgressBar.activeSelf);
    }

    [Fact]
    public void DeletingAUserNeedsYesAndRemovesAllHisData()
    {
        LoginDemo();
        Run("epg");
        WaitForOutput("[toast] EPG installed");
        Start();
        // "right" opens the delete confirmation; No keeps the single card and the saved user.
        Run("user 1 right", "press No");
        Assert.Equal(1, GameObject.Find("UserListPanel").transform.childCount);
        Assert.True(DataHandler.GetUsersdata().ContainsKey(DemoKey));

        // Yes removes the user's users, channels, favourites, EPG and pref entries, and returns to
        // LoginPanel.
        Run("user 1 right", "press Yes");
        Assert.Null(GameObject.Find("UserListPanel"));
        Assert.NotNull(GameObject.Find("LoginPanel"));
        Assert.Empty(DataHandler.GetUsersdata());
        Assert.Empty(DataHandler.GetChannelInfo());
        Assert.Empty(DataHandler.GetFavInfo());
        Assert.Empty(DataHandler.GetEpgInfo());
        Assert.False(PlayerPrefs.HasKey("Portal"));
    }

    [Fact]
    public void RefreshListsEveryCategoryWithItsCountAndDropsVanishedFavourites()
    {
        LoginDemo();
        // Streams 299 and 199 are not served by the panel, so the refresh should drop them while
        // 201, 101 and episode 3011 survive.
        Scene.Game.CurrentFavData.FavMovies.Add(new AvailableChannel { stream_id = 201, name = "Fast Road", category_id = "10" });
        Scene.Game.CurrentFavData.FavMovies.Add(new AvailableChannel { stream_id = 299, name = "Gone", category_id = "10" });
        Scene.Game.CurrentFavData.FavLive.Add(new AvailableChannel { stream_id = 101, name = "News One", category_id = "1" });
        Scene.Game.CurrentFavData.FavLive.Add(new AvailableChannel { stream_id = 199, name = "Gone", category_id = "1" });
        Scene.Game.CurrentFavData.RecentWatchEpisode.Add(new RecentEpisode { SeriesStreamid = 3011 });
        // Every episode_run_time field is stripped from the panel data, so the refresh must
        // succeed without it.
        File.WriteAllText(PanelData, Regex.Replace(File.ReadAllText(PanelData), "\"episode_run_time\": \"\\d+\", ", ""));
        Run("refresh");
        WaitForOutput("[toast] Channels refreshed successfully", 2);
        Run("list Live");
        // The FAVOURITES counts reflect the pruning: Live shows 1 because 199 is gone and only 101
        // remains.
        Assert.Equal("0. FAVOURITES (1)\n1. News and Sport (2)\n2. Kids (0)\n3. UNCATEGORIES (1)", TextOf("CategoryList"));
        Run("list Movie");
        Assert.Equal("0. FAVOURITES (1)\n1. Action (2)\n2. Comedy (1)\n3. UNCATEGORIES (0)", TextOf("CategoryList"));
        Run("list Series");
        Assert.Equal("0. FAVOURITES (0)\n1. Drama (2)\n2. Documentary (1)\n3. UNCATEGORIES (0)", TextOf("CategoryList"));
        Assert.Equal(new[] { 201 }, DataHandler.GetFavInfo()[DemoKey].FavMovies.Select(m => m.stream_id));
        Assert.Equal(new[] { 101 }, DataHandler.GetFavInfo()[DemoKey].FavLive.Select(c => c.stream_id));
        Assert.Equal(new[] { 3011 }, DataHandler.GetFavInfo()[DemoKey].RecentWatchEpisode.Select(e => e.SeriesStreamid));

        StopPanel();
        Run("refresh");
        WaitForOutput("[toast] Connection refused");
        // A failed refresh must not leave its progress dialog open.
        Assert.Null(GameObject.Find("DialogProgress"));
    }
}
