/*
 * Keeps four per-user dictionaries, for users, channels, favourites and EPG, as JSON files under
 * Application.persistentDataPath. Every Get reads a whole file and every Save overwrites it, so
 * callers load, change and then save the whole dictionary, as GameController.Delete does.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public static class DataHandler
{
    /// <summary>
    /// The same file that SaveEPG writes, so deleting it removes the stored guide of every user.
    /// </summary>
    public static string EpgPath => Path.Combine(Application.persistentDataPath, "EPG.bin");

    public static Dictionary<string, USERDATA> GetUsersdata()
    {
        return Load<USERDATA>("Users.json");
    }

    public static void SaveUsersdata(Dictionary<string, USERDATA> users)
    {
        Save("Users.json", users);
    }

    public static Dictionary<string, ServerAPIDATA> GetChannelInfo()
    {
        return Load<ServerAPIDATA>("Channels.json");
    }

    public static void SaveUsers_ChannelInfo(Dictionary<string, ServerAPIDATA> channels)
    {
        Save("Channels.json", channels);
    }

    public static Dictionary<string, FAVDATA> GetFavInfo()
    {
        return Load<FAVDATA>("Favourites.json");
    }

    public static void SaveFav(Dictionary<string, FAVDATA> favourites)
    {
        Save("Favourites.json", favourites);
    }

    public static Dictionary<string, EPGDATA> GetEpgInfo()
    {
        return Load<EPGDATA>("EPG.bin");
    }

    public static void SaveEPG(Dictionary<string, EPGDATA> epg)
    {
        Save("EPG.bin", epg);
    }

    static Dictionary<string, T> Load<T>(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        // A missing file gives a new, empty dictionary, so first use needs no setup.
        return File.Exists(path) ? JsonMapper.ToObject<Dictionary<string, T>>(File.ReadAllText(path)) : new Dictionary<string, T>();
    }

    static void Save(string fileName, object data)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), JsonMapper.ToJson(data));
    }
}
