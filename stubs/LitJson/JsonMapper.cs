// Stand-in for LitJson (not served by NuGet): JsonMapper and JsonData hand on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public static class JsonMapper
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static JsonData ToObject(string json)
        {
            return JsonData.Wrap(JToken.Parse(json));
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }

    public class JsonData : IEnumerable<JsonData>
    {
        readonly JToken token;

        JsonData(JToken token)
        {
            this.token = token;
        }

        internal static JsonData Wrap(JToken token)
        {
            return token.Type == JTokenType.Null ? null : new JsonData(token);
        }

        IEnumerable<JToken> Elements => token is JObject obj ? obj.Properties().Select(p => p.Value) : token.Children();

        // An array's element, or the index-th property value of an object.
        public JsonData this[int index] => Wrap(Elements.ElementAt(index));

        public JsonData this[string key]
        {
            get
            {
                if (!((JObject)token).TryGetValue(key, out JToken value))
                {
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                }
                return Wrap(value);
            }
        }

        public int Count => Elements.Count();
        public ICollection<string> Keys => ((JObject)token).Properties().Select(p => p.Name).ToList();
        public bool IsArray => token.Type == JTokenType.Array;

        public IEnumerator<JsonData> GetEnumerator()
        {
            return Elements.Select(Wrap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // For an object or array this returns its compact JSON text, where LitJson gives the
            // fixed text "JsonData object" or "JsonData array".
            return token is JValue value ? System.Convert.ToString(value.Value, CultureInfo.InvariantCulture) : token.ToString(Formatting.None);
        }

        public static explicit operator int(JsonData data)
        {
            return (int)data.token;
        }
    }
}
