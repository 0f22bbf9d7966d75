/*
 * Drives live TV through scene commands and checks the stream path handed to the media player,
 * texts of named UI objects, the live and multi-screen sliders, and favourites kept by
 * DataHandler.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LiveTests : PlayerTest
{
    AvailableChannel Playing => Scene.Game.currentAvailableChannel;

    void Zap(string command)
    {
        Run(command);
        // Run already ends with one frame, so a zap advances two frames in all.
        Engine.Frame();
    }

    [Fact]
    public void ZappingPlaysEachChannelAndStopsAtTheEnds()
    {
        LoginDemo();
        Zap("live 1 0");
        Assert.Equal(Url + "/demo/demo/101", Scene.Game.UMP_Live.Path);
        Assert.Equal("News One", TextOf("liveTvChannelName"));
        Assert.Equal("News One", TextOf("ChannelNamePanel"));
        Assert.NotNull(GameObject.Find("liveTvLoader"));
        Zap("prev");
        Assert.Equal(101, Playing.stream_id);
        Zap("next");
        Assert.Equal(Url + "/demo/demo/102", Scene.Game.UMP_Live.Path);
        Zap("next");
        Assert.Equal("Sport Two", TextOf("liveTvChannelName"));

        PlayerPrefs.SetString("PlayerSteamFormat", ".ts");
        Zap("prev");
        Assert.Equal(Url + "/live/demo/demo/101.ts", Scene.Game.UMP_Live.Path);
    }

    static void AssertTimes(programme show, string text)
    {
        // The first 14 characters hold the XMLTV time; read as UTC and shown in local time, a
        // 10:00 UTC start at UTC+2 must read "12:00 / 13:00".
        DateTime start = DateTime.ParseExact(show.start.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        Assert.Equal(start.ToLocalTime().ToString("HH:mm") + " / " + start.AddHours(1).ToLocalTime().ToString("HH:mm"), text);
    }

    static string AtMinus0330(string time)
    {
        // Gives the same instant written at -03:30: 210 minutes come off the clock digits, so
        // 10:00 +0000 becomes 06:30 -0330.
        return DateTime.ParseExact(time.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture).AddMinutes(-210).ToString("yyyyMMddHHmmss") + " -0330";
    }

    [Fact]
    public void TheLivePanelShowsNowAndNextAndTheSliderRunsEachSecond()
    {
        LoginDemo();
        Run("epg");
        WaitForOutput("[toast] EPG installed");
        Zap("live 1 0");
        string hour = DateTime.UtcNow.ToString("yyyyMMddHH");
        programme[] news = Scene.Game.CurrentEPGData.epgProgramme.Where(p => p.channel == "news.one").ToArray();
        int now = Array.FindIndex(news, p => p.start.StartsWith(hour));
        Assert.Equal(news[now].title, TextOf("NowPlaying"));
        Assert.Equal(news[now + 1].title, TextOf("nextProgramme"));
        AssertTimes(news[now], TextOf("NowProgrammeTime"));
        AssertTimes(news[now + 1], TextOf("NextProgrammeTime"));
        Assert.EndsWith(" - " + news[now + 3].title, TextOf("epg4"));
        Slider slider = Scene.UI.LiveSlider;
        Assert.Equal(3600f, slider.maxValue);
        double elapsed = (DateTime.UtcNow - DateTime.UtcNow.Date.AddHours(DateTime.UtcNow.Hour)).TotalSeconds;
        // For a one-hour slot the slider runs 0 to 3600 s and should sit at the seconds since the
        // hour began, allowing 2 s behind or 1 s ahead.
        Assert.InRange(slider.value, elapsed - 2, elapsed + 1);
        float before = slider.value;
        Run("wait 2.05");
        Assert.InRange(slider.value, before + 1.99, before + 2.01);

        Zap("next");
        Assert.Equal("No EPG found", TextOf("NowPlaying"));
        Assert.Equal("NO EPG FOUND", TextOf("epg1"));

        // The same guide from a panel at -03:30, then with its airing programme alone.
        programme airing = new programme { start = news[now].start };
        foreach (programme show in news)
        {
            // Only the text changes; the instant is the same, so the player must still find the
            // same programme and show the same local times.
            show.start = AtMinus0330(show.start);
            show.stop = AtMinus0330(show.stop);
        }
        Zap("live 1 0");
        Assert.Equal(news[now].title, TextOf("NowPlaying"));
        AssertTimes(airing, TextOf("NowProgrammeTime"));
        // With only the airing programme left, zapping away and back must leave no next programme
        // to show.
        Scene.Game.CurrentEPGData.epgProgramme.RemoveAll(p => p.channel == "news.one" && p != news[now]);
        Zap("live 3 0");
        Zap("live 1 0");
        Assert.Equal(news[now].title, TextOf("NowPlaying"));
        Assert.Equal("No EPG found", TextOf("nextProgramme"));
        Assert.Equal("NO EPG FOUND", TextOf("epg3"));
    }

    [Fact]
    public void AMultiScreenSlotShowsItsChannelAndSeeksThroughItsSavedPath()
    {
        LoginDemo();
        Run("epg");
        WaitForOutput("[toast] EPG installed");
        Zap("live 3 0 2");
        Assert.Equal("2", PlayerPrefs.GetString("MSPath2"));
        string[] music = { "Top Ten", "Live Session" };
        Assert.Contains(TextOf("MS2NowPlaying"), music);
        Assert.Contains(TextOf("MS2nextProgramme"), music);
        Assert.True(Scene.Game.MS2LiveSlider.value > 0);

        PlayerPrefs.SetString("MSPath2", "0");
        Scene.Game.MS2LiveSlider.value = Scene.Game.MS2LiveSlider.maxValue - 0.5f;
        Run("wait 1.1");
        // With the path set to 0 and the slider half a second from its end, once it runs out the
        // slot is expected to show a news title.
        Assert.Contains(TextOf("MS2NowPlaying"), new[] { "Morning News", "World Report", "Business Hour" });
    }

    [Fact]
    public void FavouriteTogglesThePlayingChannelAndSurvivesARestart()
    {
        LoginDemo();
        Zap("live 1 0");
        Run("fav");
        Assert.Contains("[toast] Added in favourite", Output);
        Assert.NotNull(GameObject.Find("FavLiveMarker"));
        // Favourites appear as category 0 of the user's channels, holding just 101.
        Assert.Equal(new[] { 101 }, Scene.Game.CurrentUserChannels.categories_LiveStream[0].availableChannel.Select(c => c.stream_id));
        Run("fav");
        Assert.Contains("[toast] Removed from favourite", Output);
        Assert.Null(GameObject.Find("FavLiveMarker"));
        Assert.Empty(Scene.Game.CurrentFavData.FavLive);

        Zap("next");
        Run("fav");
        Assert.Equal(new[] { 102 }, DataHandler.GetFavInfo()[DemoKey].FavLive.Select(c => c.stream_id));

        Start();
        Run("user 1");
        WaitFor(() => GameObject.Find("DashBoard") != null);
        // After the restart category 0 is expected to hold 102, the favourite saved before it.
        Zap("live 0 0");
        Assert.NotNull(GameObject.Find("FavLiveMarker"));
        Run("fav");
        Assert.Contains("[toast] Removed from favourite", Output);
        Assert.Empty(DataHandler.GetFavInfo()[DemoKey].FavLive);
        Assert.Empty(DataHandler.GetChannelInfo()[DemoKey].categories_LiveStream[0].availableChannel);
    }
}
