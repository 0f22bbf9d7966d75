/*
 * Serializable data types for saved users, a server's channel, movie and series catalogue,
 * categories, episodes, movie details, programme guide entries and favourites. They are kept in
 * per-user dictionaries that DataHandler writes as JSON. Categories starts empty and, through its
 * Init overloads, picks its own items out of a flat list by matching category_id. AvailableChannel
 * compares by stream_id alone, which decides how list searches such as IndexOf match channels.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One saved login: credentials and status in user_info, server addresses in server_info. Both
/// start as empty objects, not null.
/// </summary>
[Serializable]
public class USERDATA
{
    public UserInfo user_info = new UserInfo();
    public ServerInfo server_info = new ServerInfo();
}

[Serializable]
public class UserInfo
{
    public string username;
    public string password;
    public string message;
    public int auth;
    public string status;
    public string nickName;
    public bool isM3ULogin;
}

[Serializable]
public class ServerInfo
{
    public string url;
    public string serverurl;
}

/// <summary>
/// One user's downloaded catalogue: flat item lists next to the category lists that group them,
/// each starting empty.
/// </summary>
[Serializable]
public class ServerAPIDATA
{
    public List<AvailableChannel> available_channels_LiveStream = new List<AvailableChannel>();
    public List<AvailableChannel> available_channele_Movie = new List<AvailableChannel>();
    public List<AvailableChannel_Stream> available_channels_SeriesStream = new List<AvailableChannel_Stream>();
    public List<Episode> available_episodes = new List<Episode>();
    public List<Categories> categories_LiveStream = new List<Categories>();
    public List<Categories> categories_Movie = new List<Categories>();
    public List<Categories> categories_SeriesStream = new List<Categories>();
    public List<Categories> categories_Seasons = new List<Categories>();
}

[Serializable]
public class AvailableChannel
{
    public int stream_id;
    public string name;
    public string epg_channel_id;
    public string category_id;

    /// <summary>
    /// Only stream_id counts, so two entries for stream 42 with different names or categories are
    /// equal, and List.IndexOf or Remove matches the first of them.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is AvailableChannel other && other.stream_id == stream_id;
    }

    /// <summary>
    /// Matches Equals, so equal channels share a hash in dictionaries and sets.
    /// </summary>
    public override int GetHashCode()
    {
        return stream_id;
    }
}

[Serializable]
public class AvailableChannel_Stream
{
    public int num;
    public string name;
    public string stream_type;
    public int series_id;
    public string cover;
    public string plot;
    public string cast;
    public string director;
    public string genre;
    public string releaseDate;
    public string last_modified;
    public string rating;
    public List<string> backdrop_path;
    public string youtube_trailer;
    public string episode_run_time;
    public string category_id;
}

[Serializable]
public class Categories
{
    public string category_id;
    public string category_name;
    public int parent_id;
    public List<AvailableChannel> availableChannel = new List<AvailableChannel>();
    public List<AvailableChannel_Stream> availableChannel_Stream = new List<AvailableChannel_Stream>();
    public List<Episode> episodes = new List<Episode>();

    /// <summary>
    /// Leaves the ids at their defaults and the lists empty, so a deserializer can create an
    /// instance and then set the fields.
    /// </summary>
    public Categories()
    {
    }

    public Categories(string category_id, string category_name, int parent_id)
    {
        this.category_id = category_id;
        this.category_name = category_name;
        this.parent_id = parent_id;
    }

    public void Init(List<AvailableChannel> channels)
    {
        // Replaces the list instead of appending to it. The ids are compared as exact strings, so
        // "5" does not match "05".
        availableChannel = channels.FindAll(x => x.category_id == category_id);
    }

    public void Init(List<AvailableChannel_Stream> series)
    {
        availableChannel_Stream = series.FindAll(x => x.category_id == category_id);
    }

    public void Init(List<Episode> allEpisodes)
    {
        // The season number is turned into text for the comparison: season 2 matches category_id
        // "2".
        episodes = allEpisodes.FindAll(x => x.season.ToString() == category_id);
    }
}

/// <summary>
/// Same shape as the ids of Categories, but category_id is an int and there are no item lists.
/// </summary>
[Serializable]
public class TempLive
{
    public int category_id;
    public string category_name;
    public int parent_id;
}

[Serializable]
public class TempMovSer
{
    public int category_id;
    public string category_name;
    public int parent_id;
}

[Serializable]
public class Episode
{
    public string id;
    public int episode_num;
    public string title;
    public string container_extension;
    public string custom_sid;
    public int added;
    public int season;
    public string direct_source;
}

/// <summary>
/// Filled for one movie and shown by GameController.Call_MovieInfoGetSuccesFully.
/// </summary>
[Serializable]
public class Movie_INFO
{
    public MovieInfo info = new MovieInfo();
    public MovieData movie_data = new MovieData();
}

[Serializable]
public class MovieInfo
{
    public string plot;
    public string genre;
    public string duration;
}

[Serializable]
public class MovieData
{
    public int stream_id;
    public string name;
    public string container_extension;
}

[Serializable]
public class EPGDATA
{
    public List<programme> epgProgramme = new List<programme>();
}

[Serializable]
public class programme
{
    public string channel;
    public string start;
    public string stop;
    public string title;
    public string desc;
}

/// <summary>
/// One user's favourites and recently watched items; CheckFavLive looks up FavLive by stream_id.
/// </summary>
[Serializable]
public class FAVDATA
{
    public List<AvailableChannel> FavLive = new List<AvailableChannel>();
    public List<AvailableChannel> FavMovies = new List<AvailableChannel>();
    public List<AvailableChannel_Stream> FavSeries = new List<AvailableChannel_Stream>();
    public List<RecentMovie> RecentWatchMovies = new List<RecentMovie>();
    public List<RecentEpisode> RecentWatchEpisode = new List<RecentEpisode>();
}

[Serializable]
public class RecentMovie
{
    public int MovieStreamid;
}

[Serializable]
public class RecentEpisode
{
    public int SeriesStreamid;
}
