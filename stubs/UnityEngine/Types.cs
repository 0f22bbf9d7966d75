// Stand-in for Unity's small engine types (Time, Debug, Vector3, Color, Application, PlayerPrefs, JsonUtility,
// inspector attributes): called members only. PlayerPrefs live in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to standard output with a prefix rather than to Unity's console and log
            // file.
            Console.WriteLine("[log] " + message);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0#}, {1:0.0#}, {2:0.0#})", x, y, z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        }

        public static string GetString(string key)
        {
            return values.TryGetValue(key, out object value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : "";
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out object value) && value is long number ? (int)number : 0;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            // Each change is written to the file at once, whereas Unity holds changes in memory
            // until PlayerPrefs.Save or a normal quit.
            Save();
        }

        static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft also fills properties and dictionaries, which Unity's JsonUtility leaves
            // unset.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextArea : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class Header : Attribute
    {
        public Header(string header)
        {
        }
    }
}
