/*
 * Drives a live-TV panel: it steps through the current category's channel list, points
 * GameController's UMP_Live player at a stream URL built from the saved login, and fills the
 * now/next programme guide labels and progress sliders. The main screen is always updated, plus
 * whichever of four secondary screens the ScreenNo preference selects. Channel stepping starts
 * SetNextVideo, which starts playback and then SetEpg. StartEpgPrcess runs SetEpg once and
 * schedules a once-per-second seek method that advances the matching slider and calls SetEpg again
 * when the slider reaches its maximum. Shared state (channel index, guide list, labels, sliders)
 * lives on GameController.Instance and in PlayerPrefs; this component holds only the last chosen
 * channel and scratch time strings. A separate toggle adds or removes the current channel from
 * favourites and saves the channel and favourite data through DataHandler.
 */
using System;
using System.Collections;
using MaterialUI;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VideoPanelChannel : MonoBehaviour {
    
    /// <summary>
    /// mChannel is the channel most recently picked by the navigation methods or by SetEpgSeek. The
    /// stepping methods fall back to its position in the list when an index runs off either end.
    /// </summary>
    private AvailableChannel mChannel, mChannelMS1, mChannelMS2, mChannelMS3, mChannelMS4;
    /// <summary>
    /// Scratch holders for the raw 14-digit yyyyMMddHHmmss start/stop stamps of the current
    /// programme and the three after it. SetEpg clears them for every entry and reformats them in
    /// place before parsing.
    /// </summary>
    private string strCurStartTime,strCureStopTime, strNextStartTime, strnextStopTime, epgStartTime3, epgEndTime3, epgStartTime4, epgEndTime4;
    /// <summary>
    /// Holds the second space-separated token of a programme's start value: the feed's UTC offset
    /// in sign-hours-minutes form, such as "+0130".
    /// </summary>
    private string strCurStartTimeSpan;
    /// <summary>
    /// Advances channelIndex first and checks the bound afterwards. With 5 channels and index 4,
    /// the index becomes 5; Count 5 is not greater than 5, so the index is restored from mChannel
    /// and nothing new plays.
    /// </summary>
    public void PlayNextChannel()
    {
        GameController.Instance.channelIndex = GameController.Instance.channelIndex + 1;
        if (GameController.Instance.CurrentCategories.availableChannel.Count > GameController.Instance.channelIndex)
        {
            mChannel = GameController.Instance.CurrentCategories.availableChannel[GameController.Instance.channelIndex];
            StartCoroutine(SetNextVideo());
        }
        else
        {
            // Restores the index to mChannel's position. IndexOf gives -1 if mChannel is still
            // null or is not in the current category's list.
            GameController.Instance.channelIndex = GameController.Instance.CurrentCategories.availableChannel.IndexOf(mChannel);
        }
    }

    /// <summary>
    /// Mirror of PlayNextChannel. From index 0 the index becomes -1, so the index is restored from
    /// mChannel and no new channel starts.
    /// </summary>
    public void PlayPreviousChannel()
    {
        GameController.Instance.channelIndex = GameController.Instance.channelIndex - 1;
        if (GameController.Instance.channelIndex < 0)
        {
            GameController.Instance.channelIndex = GameController.Instance.CurrentCategories.availableChannel.IndexOf(mChannel);
        }
        else
        {
            mChannel = GameController.Instance.CurrentCategories.availableChannel[GameController.Instance.channelIndex];
            StartCoroutine(SetNextVideo());
        }
    }

    /// <summary>
    /// Waits one frame, then makes the chosen channel current and starts it. channelIndex is
    /// re-derived from mChannel so the index and the stored channel agree before anything else
    /// reads them.
    /// </summary>
    IEnumerator SetNextVideo()
    {
        yield return new WaitForEndOfFrame();
        GameController.Instance.channelIndex = GameController.Instance.CurrentCategories.availableChannel.IndexOf(mChannel);
        GameController.Instance.currentAvailableChannel = mChannel;
        // Cancels every coroutine still running on this component, such as an earlier SetEpg. The
        // new SetEpg is started only after this line, so it is not cancelled.
        StopAllCoroutines();
        // Shows the loading indicator and hides any previous error before the player is given its
        // new path.
        GameController.Instance.liveTvLoader.SetActive(true);
        GameController.Instance.liveTvError.gameObject.SetActive(false);
        // The "live" segment is passed as the api part. It appears in the URL only when the
        // PlayerSteamFormat preference is set (see CreateLiveVideoURL).
        GameController.Instance.UMP_Live.Path = CreateLiveVideoURL(mChannel.stream_id.ToString(), "live");
        GameController.Instance.UMP_Live.intCounter = 0;
        GameController.Instance.UMP_Live.Play();
        
        GameController.Instance.liveTvChannelName.text = mChannel.name;
        GameController.Instance.ChannelNamePanel.text = mChannel.name;
        GameController.Instance.CheckFavLive(mChannel.stream_id);
        // Refreshes the guide for the new channel. It does not start the per-second seek timer;
        // that happens only in StartEpgPrcess.
        StartCoroutine(SetEpg(mChannel));
    }

    /// <summary>
    /// Called once per second by InvokeRepeating for screen 0. It moves the main slider forward one
    /// second, and once the slider reaches its maximum (the end of the programme) it rebuilds the
    /// guide so the next programme becomes current.
    /// </summary>
    public void SetEpgSeek()
    {
        // The slider only moves while it is above zero. After SetEpg finds no current programme it
        // leaves the value at 0, so the slider stays still and never triggers a refresh.
        if (GameController.Instance.UIControllerInstance.LiveSlider.value > 0)
        {
            GameController.Instance.UIControllerInstance.LiveSlider.value++;
        }
        // Unity's Slider clamps value to maxValue, so reaching the programme length makes this
        // comparison true on the following tick.
        if (GameController.Instance.UIControllerInstance.LiveSlider.value >= GameController.Instance.UIControllerInstance.LiveSlider.maxValue)
        {
            // Re-reads the channel at channelIndex from the current category rather than reusing
            // mChannel, and stores it back into mChannel.
            mChannel = GameController.Instance.CurrentCategories.availableChannel[GameController.Instance.channelIndex];
            StartCoroutine(SetEpg(mChannel));
        }

    }
    /// <summary>
    /// Same per-second step for secondary screen 1. Its channel comes from the MSPath1 preference,
    /// which is parsed as an index into the user's full live-stream list rather than the current
    /// category.
    /// </summary>
    public void SetEpgSeekMS1()
    {
        if (GameController.Instance.MS1LiveSlider.value > 0)
        {
            GameController.Instance.MS1LiveSlider.value++;
        }
        if (GameController.Instance.MS1LiveSlider.value >= GameController.Instance.MS1LiveSlider.maxValue)
        {
            // int.Parse throws if MSPath1 is missing, because GetString then returns an empty
            // string. This call is not inside SetEpg's try/catch.
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath1"))]));
        }
    }
    /// <summary>
    /// Per-second step for secondary screen 2, keyed by the MSPath2 preference.
    /// </summary>
    public void SetEpgSeekMS2()
    {
        if (GameController.Instance.MS2LiveSlider.value > 0)
        {
            GameController.Instance.MS2LiveSlider.value++;
        }
        if (GameController.Instance.MS2LiveSlider.value >= GameController.Instance.MS2LiveSlider.maxValue)
        {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath2"))]));
        }
    }
    /// <summary>
    /// Per-second step for secondary screen 3, keyed by the MSPath3 preference.
    /// </summary>
    public void SetEpgSeekMS3()
    {
        if (GameController.Instance.MS3LiveSlider.value > 0)
        {
            GameController.Instance.MS3LiveSlider.value++;
        }
        if (GameController.Instance.MS3LiveSlider.value >= GameController.Instance.MS3LiveSlider.maxValue)
        {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath3"))]));
        }
    }

    /// <summary>
    /// Per-second step for secondary screen 4, keyed by the MSPath4 preference.
    /// </summary>
    public void SetEpgSeekMS4()
    {
        if (GameController.Instance.MS4LiveSlider.value > 0)
        {
            GameController.Instance.MS4LiveSlider.value++;
        }
        if (GameController.Instance.MS4LiveSlider.value >= GameController.Instance.MS4LiveSlider.maxValue)
        {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath4"))]));
        }
    }

    /// <summary>
    /// Builds the guide immediately, then starts a repeating one-second tick chosen by ScreenNo: 0
    /// ticks the main slider, 1 to 4 tick the matching secondary slider, and any other value starts
    /// no tick. The parameter hides the mChannel field, so the field is not changed here.
    /// </summary>
    public void StartEpgPrcess(AvailableChannel mChannel)
    {
        StartCoroutine(SetEpg(mChannel));

        if (PlayerPrefs.GetInt("ScreenNo") == 0)
        {
            InvokeRepeating("SetEpgSeek", 0.0f, 1.0f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 1)
        {
            InvokeRepeating("SetEpgSeekMS1", 0.0f, 1.0f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 2)
        {
            InvokeRepeating("SetEpgSeekMS2", 0.0f, 1.0f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 3)
        {
            InvokeRepeating("SetEpgSeekMS3", 0.0f, 1.0f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 4)
        {
            InvokeRepeating("SetEpgSeekMS4", 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// All work runs before the single yield, so the whole guide update happens inside the
    /// StartCoroutine call. Any exception thrown while parsing or indexing lands in the catch and
    /// is shown as a toast instead of stopping the caller.
    /// </summary>
    IEnumerator SetEpg(AvailableChannel mChannel)
    {
        try
        {
            // Empties the previous list object before the field is replaced by a fresh FindAll
            // result below.
            GameController.Instance.EpgPrograme.Clear();
            // The main slider is always reset; only the secondary slider matching ScreenNo is
            // reset alongside it.
            GameController.Instance.UIControllerInstance.LiveSlider.value = 0;

            if (PlayerPrefs.GetInt("ScreenNo") == 1)
            {
                GameController.Instance.MS1LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 2)
            {
                GameController.Instance.MS2LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 3)
            {
                GameController.Instance.MS3LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 4)
            {
                GameController.Instance.MS4LiveSlider.value = 0;
            }
            // Keeps, in feed order, the programmes whose channel equals this channel's
            // epg_channel_id. The loop below assumes entries i+1, i+2 and i+3 are the programmes
            // that follow entry i.
            GameController.Instance.EpgPrograme = GameController.Instance.CurrentEPGData.epgProgramme.FindAll(x => x.channel == mChannel.epg_channel_id);
            if (GameController.Instance.EpgPrograme.Count > 0)
            {
                // Looks for the first entry whose start and stop bracket the current time. A match
                // fills the labels and breaks. Each non-matching entry instead falls through to
                // the placeholder block after the if, so placeholders remain only when no entry
                // matches.
                for (int i = 0; i < GameController.Instance.EpgPrograme.Count; i++)
                {
                    // Each entry starts from empty strings, so no stamp from the previous entry
                    // survives into this one.
                    strCurStartTime = "";
                    strCureStopTime = "";
                    strNextStartTime = "";
                    strnextStopTime = "";
                    epgStartTime3 = "";
                    epgEndTime3 = "";
                    epgStartTime4 = "";
                    epgEndTime4 = "";

                    // Each start/stop value is split on a space. Token 0 is the 14-digit stamp and
                    // token 1 is the offset. A value without a space makes index 1 fail, which is
                    // caught below.
                    strCurStartTime = GameController.Instance.EpgPrograme[i].start.Split(' ')[0];
                    strCureStopTime = GameController.Instance.EpgPrograme[i].stop.Split(' ')[0];
                    strCurStartTimeSpan = GameController.Instance.EpgPrograme[i].start.Split(' ')[1];
                    // Hours come from the first three characters with sign, and minutes from the
                    // sign plus characters 3–4. For "+0130" this gives TimeSpan(1, 30, 0); for
                    // "-0530" it gives TimeSpan(-5, -30, 0), so negative offsets keep both parts
                    // negative.
                    TimeSpan curStartTimeSpan = new TimeSpan(int.Parse(strCurStartTimeSpan.Substring(0, 3)), int.Parse(strCurStartTimeSpan.Substring(0, 1) + strCurStartTimeSpan.Substring(3, 2)), 0);
                    
                    // Stamps for up to three following programmes are read only when those entries
                    // exist, so a short list leaves the later strings empty.
                    if (GameController.Instance.EpgPrograme.Count > i + 1)
                    {
                        strNextStartTime = GameController.Instance.EpgPrograme[i + 1].start.Split(' ')[0];
                        strnextStopTime = GameController.Instance.EpgPrograme[i + 1].stop.Split(' ')[0];
                    }
                    if (GameController.Instance.EpgPrograme.Count > i + 2)
                    {
                        epgStartTime3 = GameController.Instance.EpgPrograme[i + 2].start.Split(' ')[0];
                        epgEndTime3 = GameController.Instance.EpgPrograme[i + 2].stop.Split(' ')[0];
                    }
                    if (GameController.Instance.EpgPrograme.Count > i + 3)
                    {
                        epgStartTime4 = GameController.Instance.EpgPrograme[i + 3].start.Split(' ')[0];
                        epgEndTime4 = GameController.Instance.EpgPrograme[i + 3].stop.Split(' ')[0];
                    }
                    // Shifts UTC now by the feed's offset and formats it as a 14-digit number, so
                    // it compares directly with the feed's stamp. With offset +01:00 and UTC time
                    // 10:30, the shifted 11:30 value is compared with the stamp. Both bounds are
                    // inclusive.
                    if (double.Parse(strCurStartTime) <= double.Parse((DateTime.UtcNow + curStartTimeSpan).ToString("yyyyMMddHHmmss")))
                    {
                        if (double.Parse(strCureStopTime) >= double.Parse((DateTime.UtcNow + curStartTimeSpan).ToString("yyyyMMddHHmmss")))
                        {
                            // Rewrites the 14-digit stamp as "yyyy/MM/dd HH:mm:ss" so
                            // Convert.ToDateTime can parse it. A stamp shorter than 14 characters
                            // throws here and is caught below.
                            strCurStartTime = strCurStartTime.Substring(0, 4) + "/" + strCurStartTime.Substring(4, 2) + "/" + strCurStartTime.Substring(6, 2) + " " + strCurStartTime.Substring(8, 2) + ":" + strCurStartTime.Substring(10, 2) + ":" + strCurStartTime.Substring(12, 2);
                            strCureStopTime = strCureStopTime.Substring(0, 4) + "/" + strCureStopTime.Substring(4, 2) + "/" + strCureStopTime.Substring(6, 2) + " " + strCureStopTime.Substring(8, 2) + ":" + strCureStopTime.Substring(10, 2) + ":" + strCureStopTime.Substring(12, 2);

                            // The following-programme stamps are reformatted under the same
                            // existence checks that filled them. Empty strings are never passed to
                            // Substring.
                            if (GameController.Instance.EpgPrograme.Count > i + 1)
                            {
                                strNextStartTime = strNextStartTime.Substring(0, 4) + "/" + strNextStartTime.Substring(4, 2) + "/" + strNextStartTime.Substring(6, 2) + " " + strNextStartTime.Substring(8, 2) + ":" + strNextStartTime.Substring(10, 2) + ":" + strNextStartTime.Substring(12, 2);
                                strnextStopTime = strnextStopTime.Substring(0, 4) + "/" + strnextStopTime.Substring(4, 2) + "/" + strnextStopTime.Substring(6, 2) + " " + strnextStopTime.Substring(8, 2) + ":" + strnextStopTime.Substring(10, 2) + ":" + strnextStopTime.Substring(12, 2);
                            }
                            if (GameController.Instance.EpgPrograme.Count > i + 2)
                            {
                                epgStartTime3 = epgStartTime3.Substring(0, 4) + "/" + epgStartTime3.Substring(4, 2) + "/" + epgStartTime3.Substring(6, 2) + " " + epgStartTime3.Substring(8, 2) + ":" + epgStartTime3.Substring(10, 2) + ":" + epgStartTime3.Substring(12, 2);
                                epgEndTime3 = epgEndTime3.Substring(0, 4) + "/" + epgEndTime3.Substring(4, 2) + "/" + epgEndTime3.Substring(6, 2) + " " + epgEndTime3.Substring(8, 2) + ":" + epgEndTime3.Substring(10, 2) + ":" + epgEndTime3.Substring(12, 2);
                            }
                            if (GameController.Instance.EpgPrograme.Count > i + 3)
                            {
                                epgStartTime4 = epgStartTime4.Substring(0, 4) + "/" + epgStartTime4.Substring(4, 2) + "/" + epgStartTime4.Substring(6, 2) + " " + epgStartTime4.Substring(8, 2) + ":" + epgStartTime4.Substring(10, 2) + ":" + epgStartTime4.Substring(12, 2);
                                epgEndTime4 = epgEndTime4.Substring(0, 4) + "/" + epgEndTime4.Substring(4, 2) + "/" + epgEndTime4.Substring(6, 2) + " " + epgEndTime4.Substring(8, 2) + ":" + epgEndTime4.Substring(10, 2) + ":" + epgEndTime4.Substring(12, 2);
                            }
                            // A current programme with no title still counts as the match. Its
                            // labels get placeholders and the slider stays at 0, but the next and
                            // later rows are still filled and the loop still breaks.
                            if (string.IsNullOrEmpty(GameController.Instance.EpgPrograme[i].title))
                            {
                                GameController.Instance.UIControllerInstance.NowPlaying.text = "No EPG found";
                                GameController.Instance.UIControllerInstance.NowProgrammeTime.text = "00:00/00:00";
                                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);
                                GameController.Instance.epg1.text = "NO EPG FOUND";
                                if (PlayerPrefs.GetInt("ScreenNo") == 1)
                                {
                                    GameController.Instance.MS1NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                                {
                                    GameController.Instance.MS2NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                                {
                                    GameController.Instance.MS3NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                                {
                                    GameController.Instance.MS4NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                GameController.Instance.UIControllerInstance.NowPlaying.text = GameController.Instance.EpgPrograme[i].title;
                                // Moves feed time into the device's local time by adding the
                                // device's current UTC offset minus the feed offset. With the feed
                                // at +01:00 and the device at +05:30, 4:30 is added, so an 11:00
                                // feed start shows as 15:30.
                                DateTime dtStart = Convert.ToDateTime(strCurStartTime).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                DateTime dtStop = Convert.ToDateTime(strCureStopTime).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                GameController.Instance.UIControllerInstance.NowProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(true);
                                // The slider's maximum is the programme length and its value is
                                // the time elapsed since the local start. For 11:00–12:00 viewed
                                // at 11:15, maxValue is 3600 and value is 900; the per-second tick
                                // then adds one each second.
                                TimeSpan diffe = (dtStop - dtStart);
                                var programmeSeconds = diffe.TotalSeconds;
                                GameController.Instance.UIControllerInstance.LiveSlider.maxValue = Convert.ToSingle(programmeSeconds);
                                diffe = DateTime.Now - dtStart;
                                var elapsedSeconds = diffe.TotalSeconds;
                                GameController.Instance.UIControllerInstance.LiveSlider.value = Convert.ToSingle(elapsedSeconds);
                                // epg1 to epg4 are the four guide rows of the main panel, each
                                // written as "HH:mm / HH:mm - title". They are set only here and
                                // are not mirrored on the secondary screens.
                                GameController.Instance.epg1.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm") + " - " + GameController.Instance.EpgPrograme[i].title;

                                // The secondary screen selected by ScreenNo gets the same title,
                                // times and slider range as the main panel.
                                if (PlayerPrefs.GetInt("ScreenNo") == 1)
                                {
                                    GameController.Instance.MS1NowPlaying.text = GameController.Instance.EpgPrograme[i].title;
                                    GameController.Instance.MS1NowProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS1LiveSlider.maxValue = Convert.ToSingle(programmeSeconds);
                                    GameController.Instance.MS1LiveSlider.value = Convert.ToSingle(elapsedSeconds);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                                {
                                    GameController.Instance.MS2NowPlaying.text = GameController.Instance.EpgPrograme[i].title;
                                    GameController.Instance.MS2NowProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS2LiveSlider.maxValue = Convert.ToSingle(programmeSeconds);
                                    GameController.Instance.MS2LiveSlider.value = Convert.ToSingle(elapsedSeconds);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                                {
                                    GameController.Instance.MS3NowPlaying.text = GameController.Instance.EpgPrograme[i].title;
                                    GameController.Instance.MS3NowProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS3LiveSlider.maxValue = Convert.ToSingle(programmeSeconds);
                                    GameController.Instance.MS3LiveSlider.value = Convert.ToSingle(elapsedSeconds);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                                {
                                    GameController.Instance.MS4NowPlaying.text = GameController.Instance.EpgPrograme[i].title;
                                    GameController.Instance.MS4NowProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS4LiveSlider.maxValue = Convert.ToSingle(programmeSeconds);
                                    GameController.Instance.MS4LiveSlider.value = Convert.ToSingle(elapsedSeconds);
                                }
                            }
                            // The count check runs first and short-circuits, so EpgPrograme[i + 1]
                            // is only indexed when that entry exists.
                            if (GameController.Instance.EpgPrograme.Count <= i + 1 || string.IsNullOrEmpty(GameController.Instance.EpgPrograme[i + 1].title))
                            {
                                GameController.Instance.UIControllerInstance.nextProgramme.text = "No EPG found";
                                GameController.Instance.UIControllerInstance.NextProgrammeTime.text = "00:00/00:00";
                                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);
                                GameController.Instance.epg2.text = "NO EPG FOUND";
                                if (PlayerPrefs.GetInt("ScreenNo") == 1)
                                {
                                    GameController.Instance.MS1nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                                {
                                    GameController.Instance.MS2nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                                {
                                    GameController.Instance.MS3nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                                {
                                    GameController.Instance.MS4nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                GameController.Instance.UIControllerInstance.nextProgramme.text = GameController.Instance.EpgPrograme[i + 1].title;
                                // The next programme is shifted with the current programme's
                                // offset, not one parsed from its own start value.
                                DateTime dtStart = Convert.ToDateTime(strNextStartTime).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                DateTime dtStop = Convert.ToDateTime(strnextStopTime).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                GameController.Instance.UIControllerInstance.NextProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(true);
                                GameController.Instance.epg2.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm") + " - " + GameController.Instance.EpgPrograme[i + 1].title;


                                if (PlayerPrefs.GetInt("ScreenNo") == 1)
                                {
                                    GameController.Instance.MS1nextProgramme.text = GameController.Instance.EpgPrograme[i + 1].title;
                                    GameController.Instance.MS1NextProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                                {
                                    GameController.Instance.MS2nextProgramme.text = GameController.Instance.EpgPrograme[i + 1].title;
                                    GameController.Instance.MS2NextProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                                {
                                    GameController.Instance.MS3nextProgramme.text = GameController.Instance.EpgPrograme[i + 1].title;
                                    GameController.Instance.MS3NextProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                                {
                                    GameController.Instance.MS4nextProgramme.text = GameController.Instance.EpgPrograme[i + 1].title;
                                    GameController.Instance.MS4NextProgrammeTime.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm");
                                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(true);
                                }
                            }

                            // The third and fourth rows fill the main panel's epg3 and epg4 only.
                            // Each shows a placeholder when its entry is absent or has no title.
                            if (GameController.Instance.EpgPrograme.Count > i + 2)
                            {
                                if (string.IsNullOrEmpty(GameController.Instance.EpgPrograme[i + 2].title))
                                {
                                    GameController.Instance.epg3.text = "NO EPG FOUND";
                                }
                                else
                                {
                                    DateTime dtStart = Convert.ToDateTime(epgStartTime3).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                    DateTime dtStop = Convert.ToDateTime(epgEndTime3).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                    GameController.Instance.epg3.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm") + " - " + GameController.Instance.EpgPrograme[i + 2].title;

                                }
                            }
                            else
                            {
                                GameController.Instance.epg3.text = "NO EPG FOUND";
                            }
                            if (GameController.Instance.EpgPrograme.Count > i + 3)
                            {
                                if (string.IsNullOrEmpty(GameController.Instance.EpgPrograme[i + 3].title))
                                {
                                    GameController.Instance.epg4.text = "NO EPG FOUND";
                                }
                                else
                                {
                                    DateTime dtStart = Convert.ToDateTime(epgStartTime4).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                    DateTime dtStop = Convert.ToDateTime(epgEndTime4).Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) - curStartTimeSpan);
                                    GameController.Instance.epg4.text = dtStart.ToString("HH:mm") + " / " + dtStop.ToString("HH:mm") + " - " + GameController.Instance.EpgPrograme[i + 3].title;
                                }
                            }
                            else
                            {
                                GameController.Instance.epg4.text = "NO EPG FOUND";
                            }
                            // Stops at the first programme covering now, which also skips the
                            // placeholder block below for this entry.
                            break;
                        }
                    }
                    // Reached for every entry that does not cover the current time. Earlier
                    // entries write placeholders here that a later match overwrites, so
                    // placeholders remain only when no entry brackets now.
                    GameController.Instance.UIControllerInstance.NowPlaying.text = "No EPG found";
                    GameController.Instance.UIControllerInstance.NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.UIControllerInstance.nextProgramme.text = "No EPG found";
                    GameController.Instance.UIControllerInstance.NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);
                    GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);
                    GameController.Instance.epg1.text = "NO EPG FOUND";
                    GameController.Instance.epg2.text = "NO EPG FOUND";
                    GameController.Instance.epg3.text = "NO EPG FOUND";
                    GameController.Instance.epg4.text = "NO EPG FOUND";
                    if (PlayerPrefs.GetInt("ScreenNo") == 1)
                    {
                        GameController.Instance.MS1NowPlaying.text = "No EPG found";
                        GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS1nextProgramme.text = "No EPG found";
                        GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                    {
                        GameController.Instance.MS2NowPlaying.text = "No EPG found";
                        GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS2nextProgramme.text = "No EPG found";
                        GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                    {
                        GameController.Instance.MS3NowPlaying.text = "No EPG found";
                        GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS3nextProgramme.text = "No EPG found";
                        GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                    {
                        GameController.Instance.MS4NowPlaying.text = "No EPG found";
                        GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS4nextProgramme.text = "No EPG found";
                        GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // No guide entries exist for this channel's epg_channel_id, so the main panel and
                // the selected secondary screen are set to placeholders.
                GameController.Instance.UIControllerInstance.NowPlaying.text = "No EPG found";
                GameController.Instance.UIControllerInstance.NowProgrammeTime.text = "00:00/00:00";
                GameController.Instance.UIControllerInstance.nextProgramme.text = "No EPG found";
                GameController.Instance.UIControllerInstance.NextProgrammeTime.text = "00:00/00:00";
                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);
                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);
                GameController.Instance.epg1.text = "NO EPG FOUND";
                GameController.Instance.epg2.text = "NO EPG FOUND";
                GameController.Instance.epg3.text = "NO EPG FOUND";
                GameController.Instance.epg4.text = "NO EPG FOUND";
                if (PlayerPrefs.GetInt("ScreenNo") == 1)
                {
                    GameController.Instance.MS1NowPlaying.text = "No EPG found";
                    GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS1nextProgramme.text = "No EPG found";
                    GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 2)
                {
                    GameController.Instance.MS2NowPlaying.text = "No EPG found";
                    GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS2nextProgramme.text = "No EPG found";
                    GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 3)
                {
                    GameController.Instance.MS3NowPlaying.text = "No EPG found";
                    GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS3nextProgramme.text = "No EPG found";
                    GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 4)
                {
                    GameController.Instance.MS4NowPlaying.text = "No EPG found";
                    GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS4nextProgramme.text = "No EPG found";
                    GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure from parsing or indexing in the block above ends the guide update at
            // that point, and its message is shown as a toast.
            ToastManager.Show(ex.Message, 2f, Color.white, Color.black, 36, null);
        }
        // A zero-second wait after the try block. It is the only yield in the method, so the
        // coroutine finishes on its next step.
        yield return new WaitForSeconds(0.0f);
    }


    /// <summary>
    /// Builds the stream URL from the stored server URL, username and password. With no
    /// PlayerSteamFormat preference the shape is server/user/password/stream. With one, it becomes
    /// server/api/user/password/stream followed by that preference's value as a suffix.
    /// </summary>
    private string CreateLiveVideoURL(string streamID, string api)
    {
        // GetString returns an empty string for a missing key, so an unset preference and an empty
        // one both take this shorter form without the api segment.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerSteamFormat")))
        {
            // The logged copy writes "***" where the password goes; the returned string carries
            // the real password.
            Debug.Log(GameController.Instance.CurrentUserData.server_info.serverurl + "/" + GameController.Instance.CurrentUserData.user_info.username + "/***/" + streamID);

            return GameController.Instance.CurrentUserData.server_info.serverurl + "/" + GameController.Instance.CurrentUserData.user_info.username + "/" + GameController.Instance.CurrentUserData.user_info.password + "/" + streamID;

        }
        else
        {
            // Same masking for the api-and-suffix form.
            Debug.Log(GameController.Instance.CurrentUserData.server_info.serverurl + "/" + api + "/" + GameController.Instance.CurrentUserData.user_info.username + "/***/" + streamID + PlayerPrefs.GetString("PlayerSteamFormat"));
            return GameController.Instance.CurrentUserData.server_info.serverurl + "/" + api + "/" + GameController.Instance.CurrentUserData.user_info.username + "/" + GameController.Instance.CurrentUserData.user_info.password + "/" + streamID + PlayerPrefs.GetString("PlayerSteamFormat");
        }
    }

    /// <summary>
    /// Toggles the current channel's favourite state. Presence is tested by stream_id in FavLive,
    /// and the result is written to two stores: the first live category's channel list and the
    /// favourite list.
    /// </summary>
    async Task AddToFavLive()
    {
            // The lookup matches on stream_id, while the add and remove calls below work on the
            // currentAvailableChannel object itself.
            if (GameController.Instance.CurrentFavData.FavLive.Find(x => x.stream_id == GameController.Instance.currentAvailableChannel.stream_id) == null)
            {
                // The channel is added to index 0 of categories_LiveStream, so at least one live
                // category must exist. The whole user channel set is then saved back under the
                // user's key.
                GameController.Instance.CurrentUserChannels.categories_LiveStream[0].availableChannel.Add(GameController.Instance.currentAvailableChannel);
                Dictionary<string, ServerAPIDATA> allLiveData = DataHandler.GetChannelInfo();
                // The storage key is the username joined directly with server_info.url, with no
                // separator. The same key is used for the favourite store below.
                allLiveData[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentUserChannels;
                DataHandler.SaveUsers_ChannelInfo(allLiveData);

                // Loads every saved favourite set, replaces this user's entry with the updated
                // in-memory one, and saves the whole dictionary back.
                var favData = DataHandler.GetFavInfo();
                GameController.Instance.CurrentFavData.FavLive.Add(GameController.Instance.currentAvailableChannel);
                favData[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] =
                    GameController.Instance.CurrentFavData;
                DataHandler.SaveFav(favData);
                ToastManager.Show("Added in favourite", 2f, Color.white, Color.black, 36, null);
            }
            else
            {
                // The removal branch mirrors the add: it updates the first category and FavLive,
                // then re-saves both stores under the same key.
                GameController.Instance.CurrentUserChannels.categories_LiveStream[0].availableChannel.Remove(GameController.Instance.currentAvailableChannel);
                Dictionary<string, ServerAPIDATA> allLiveData = DataHandler.GetChannelInfo();
                allLiveData[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentUserChannels;
                DataHandler.SaveUsers_ChannelInfo(allLiveData);

                var favData = DataHandler.GetFavInfo();
                GameController.Instance.CurrentFavData.FavLive.Remove(GameController.Instance.currentAvailableChannel);
                favData[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] =
                    GameController.Instance.CurrentFavData;
                DataHandler.SaveFav(favData);
                ToastManager.Show("Removed from favourite", 2f, Color.white, Color.black, 36, null);
            }
            // Refreshes the favourite indicator for the current stream after either branch.
            GameController.Instance.CheckFavLive(GameController.Instance.currentAvailableChannel.stream_id);
            // The only await in the method. Everything before it, including both saves, runs
            // synchronously on the caller's thread.
            await Task.Delay(1);
    }

    /// <summary>
    /// async void entry point for the UI click. It awaits the toggle so the work runs in order, but
    /// the caller cannot await it.
    /// </summary>
    public async void OnClickAddToFav()
    {
        await AddToFavLive();
    }
}
