using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContentTests : PlayerTest
{
    [Fact]
    public void AMovieOpensWithTheDetailsThePanelServes()
    {
        LoginDemo();
        Run("movie 202");
        WaitFor(() => GameObject.Find("MovieInfoPanel") != null);
        Assert.Equal(new[] { "Night Shift", "Action, Thriller", "01:35:10", "Two guards and one long night." },
            new[] { "MovieName", "MovieGenre", "MovieDuration", "MoviePlot" }.Select(TextOf));
        Assert.False(Scene.UI.ProgressBar.activeSelf);

        StopPanel();
        Run("close MovieInfoPanel", "movie 202");
        WaitForOutput("[toast] Connection refused");
        Assert.False(Scene.UI.ProgressBar.activeSelf);
    }

    [Fact]
    public void ASeriesListsItsSeasonsWithTheirEpisodesOrTheirCounts()
    {
        LoginDemo();
        // With one episode's "added" value set to null, all three episodes are still expected in
        // the list below.
        File.WriteAllText(PanelData, File.ReadAllText(PanelData).Replace("\"added\": \"1700000100\"", "\"added\": null"));
        Run("series 301");
        WaitFor(() => GameObject.Find("SeriesInfoPanel") != null);
        Assert.Equal("SEASON 1\n  Harbour Town - S01E01 - Arrival\n  Harbour Town - S01E02 - The Storm\nSEASON 2\n  Harbour Town - S02E01 - Return",
            TextOf("SeriesEpisodeList"));
        Assert.False(Scene.UI.ProgressBar.activeSelf);

        Run("close SeriesInfoPanel", "episodes 301");
        WaitFor(() => GameObject.Find("CategoryListPanel") != null);
        // The episodes view lists each season with its episode count, 2 and 1, matching the three
        // episodes listed above.
        Assert.Equal("0. SEASON 1 (2)\n1. SEASON 2 (1)", TextOf("CategoryList"));
        Assert.Null(GameObject.Find("SeriesInfoPanel"));

        StopPanel();
        Run("series 301");
        WaitForOutput("[toast] Connection refused");
        Assert.False(Scene.UI.ProgressBar.activeSelf);
    }

    [Fact]
    public void TheEpgInstallsAgainAndLoadsAtTheNextLogin()
    {
        LoginDemo();
        Run("epg");
        Assert.Contains("[dialog] EPG: ", Output);
        WaitForOutput("[toast] EPG installed - 96");
        File.WriteAllText(PanelData, File.ReadAllText(PanelData).Replace(", \"desc\": \"Markets and money.\"", ""));
        Run("epg");
        // Output is not cleared between commands, so times 2 waits for a second "EPG installed -
        // 96" toast.
        WaitForOutput("[toast] EPG installed - 96", 2);
        Assert.Equal(96, DataHandler.GetEpgInfo()[DemoKey].epgProgramme.Count);

        Start();
        Run("user 1");
        WaitFor(() => GameObject.Find("DashBoard") != null);
        Assert.Equal(96, Scene.Game.CurrentEPGData.epgProgramme.Count);

        StopPanel();
        Run("epg");
        WaitForOutput("[toast] Connection refused");
        Assert.Null(GameObject.Find("DialogProgress"));
    }

    [Fact]
    public void AnOverdueChannelRefreshRunsBeforeTheEpg()
    {
        LoginDemo();
        PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-2).ToString());
        Run("epg");
        WaitForOutput("[toast] EPG installed - 96");
        string refreshed = "[toast] Channels refreshed successfully";
        Assert.True(Output.LastIndexOf(refreshed) > Output.IndexOf(refreshed));
        // IndexOf finds the login's refresh toast and LastIndexOf a second one, which must come
        // before the EPG dialog.
        Assert.True(Output.LastIndexOf(refreshed) < Output.IndexOf("[dialog] EPG: "));
    }

    [Fact]
    public void CatchupListsTheDatesOfArchivedProgrammesOnly()
    {
        LoginDemo();
        Run("catchup 101 News One");
        WaitFor(() => GameObject.Find("CatchupPanel") != null);
        DateTime hour = DateTime.UtcNow.Date.AddHours(DateTime.UtcNow.Hour);
        // Range(-24, 24) gives the hours -24 to -1, the ones that have ended and so get
        // has_archive 1 when the channel archives; at 10:xx UTC they span yesterday and today, two
        // dates, at 00:xx only yesterday.
        string dates = string.Join("\n", Enumerable.Range(-24, 24).Select(i => hour.AddHours(i).ToString("yyyy-MM-dd")).Distinct());
        Assert.Equal("News One", TextOf("CatchupTitle"));
        Assert.Equal(dates, TextOf("CatchupDateList"));
        Assert.False(Scene.UI.ProgressBar.activeSelf);

        Run("close CatchupPanel", "catchup 103 Music Three");
        WaitFor(() => GameObject.Find("CatchupPanel") != null);
        Assert.Equal("Music Three", TextOf("CatchupTitle"));
        Assert.Equal("", TextOf("CatchupDateList"));

        StopPanel();
        Run("close CatchupPanel", "catchup 101 News One");
        WaitForOutput("[toast] Connection refused");
        Assert.False(Scene.UI.ProgressBar.activeSelf);
    }
}
