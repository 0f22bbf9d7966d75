// Stand-in for an Xtream-Codes panel server: answers GET /player_api.php and /xmltv.php on 127.0.0.1 from a JSON
// data file, read again at each request so that an edit shows at once.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XtreamServer
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;

        // Port 0 takes a free one.
        public Server(int port, string dataFile)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            this.dataFile = dataFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            string body;
            try
            {
                body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString, context.Request.Url.Host);
                context.Response.StatusCode = body == null ? 404 : 200;
            }
            catch (Exception e)
            {
                body = e.Message;
                context.Response.StatusCode = 500;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
            context.Response.ContentType = context.Request.Url.AbsolutePath == "/xmltv.php" ? "application/xml" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // The body for a request, or null for an unknown path.
        string Answer(string path, NameValueCollection query, string host)
        {
            // Any other path, stream URLs included, gets a 404 here, whereas a panel also serves
            // the streams themselves under paths such as /live/USER/PASS/ID.ts.
            if (path != "/player_api.php" && path != "/xmltv.php")
            {
                return null;
            }
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            JToken user = data["users"].FirstOrDefault(u => (string)u["username"] == query["username"] && (string)u["password"] == query["password"]);
            if (user == null)
            {
                return "{\"user_info\":{\"auth\":0}}";
            }
            if (path == "/xmltv.php")
            {
                return Xmltv(data);
            }
            DateTime now = DateTime.UtcNow;
            switch (query["action"])
            {
                case null:
                    // The login answer holds only these fields; a panel's also reports connection
                    // limits, allowed output formats and further ports.
                    return new JObject
                    {
                        ["user_info"] = new JObject { ["username"] = user["username"], ["password"] = user["password"], ["message"] = user["message"], ["auth"] = 1, ["status"] = user["status"], ["exp_date"] = user["exp_date"] },
                        ["server_info"] = new JObject { ["url"] = host, ["port"] = Port.ToString(), ["server_protocol"] = "http", ["timezone"] = "UTC", ["timestamp_now"] = Unix(now), ["time_now"] = now.ToString("yyyy-MM-dd HH:mm:ss") }
                    }.ToString(Formatting.None);
                case "get_live_categories":
                    return data["live_categories"].ToString(Formatting.None);
                case "get_vod_categories":
                    return data["vod_categories"].ToString(Formatting.None);
                case "get_series_categories":
                    return data["series_categories"].ToString(Formatting.None);
                case "get_live_streams":
                    return data["live_streams"].ToString(Formatting.None);
                case "get_vod_streams":
                    return Without(data["vod_streams"], "info");
                case "get_series":
                    return Without(data["series"], "episodes");
                case "get_vod_info":
                    JToken movie = data["vod_streams"].FirstOrDefault(s => (string)s["stream_id"] == query["vod_id"]);
                    return movie == null ? "{}" : new JObject
                    {
                        ["info"] = movie["info"],
                        ["movie_data"] = new JObject { ["stream_id"] = movie["stream_id"], ["name"] = movie["name"], ["container_extension"] = movie["container_extension"] }
                    }.ToString(Formatting.None);
                case "get_series_info":
                    JToken series = data["series"].FirstOrDefault(s => (string)s["series_id"] == query["series_id"]);
                    // Only episodes are returned here; a panel's answer also carries the series
                    // info and a list of seasons.
                    return new JObject { ["episodes"] = series?["episodes"] ?? new JObject() }.ToString(Formatting.None);
                case "get_simple_data_table":
                    JToken stream = data["live_streams"].FirstOrDefault(s => (string)s["stream_id"] == query["stream_id"]);
                    JArray listings = new JArray();
                    foreach ((string channel, DateTime start, JToken show) in Programmes(data).Where(p => stream != null && p.channel == (string)stream["epg_channel_id"]))
                    {
                        // Each listing carries only these seven fields; a panel's listings also
                        // carry an id, language, channel id and a now-playing flag.
                        listings.Add(new JObject
                        {
                            ["title"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)show["title"])),
                            ["description"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)show["desc"] ?? "")),
                            ["start"] = start.ToString("yyyy-MM-dd HH:mm:ss"),
                            ["end"] = start.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"),
                            ["start_timestamp"] = Unix(start),
                            ["stop_timestamp"] = Unix(start.AddHours(1)),
                            ["has_archive"] = (int)stream["tv_archive"] == 1 && start.AddHours(1) <= now ? 1 : 0
                        });
                    }
                    return new JObject { ["epg_listings"] = listings }.ToString(Formatting.None);
                default:
                    return "[]";
            }
        }

        static string Without(JToken list, string key)
        {
            JArray copy = (JArray)list.DeepClone();
            foreach (JObject item in copy)
            {
                item.Remove(key);
            }
            return copy.ToString(Formatting.None);
        }

        // Each channel's programmes back to back, an hour each, from 24 hours before the current UTC hour to 24 hours after;
        // the data's titles cycle with the hour of the day.
        static IEnumerable<(string channel, DateTime start, JToken show)> Programmes(JObject data)
        {
            DateTime now = DateTime.UtcNow;
            DateTime hour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc);
            foreach (JProperty channel in ((JObject)data["epg"]).Properties())
            {
                JArray shows = (JArray)channel.Value;
                for (int i = -24; i < 24; i++)
                {
                    DateTime start = hour.AddHours(i);
                    yield return (channel.Name, start, shows[(int)(start.Ticks / TimeSpan.TicksPerHour % shows.Count)]);
                }
            }
        }

        static string Xmltv(JObject data)
        {
            // Only programme elements are written; a panel's XMLTV also lists each channel with
            // its display name and icon.
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv generator-info-name=\"XtreamServer\">\n");
            foreach ((string channel, DateTime start, JToken show) in Programmes(data))
            {
                xml.Append("<programme start=\"" + start.ToString("yyyyMMddHHmmss") + " +0000\" stop=\"" + start.AddHours(1).ToString("yyyyMMddHHmmss") + " +0000\" channel=\"" + SecurityElement.Escape(channel) + "\">");
                xml.Append("<title>" + SecurityElement.Escape((string)show["title"]) + "</title>" + (show["desc"] == null ? "" : "<desc>" + SecurityElement.Escape((string)show["desc"]) + "</desc>") + "</programme>\n");
            }
            return xml.Append("</tv>\n").ToString();
        }

        static string Unix(DateTime time)
        {
            return new DateTimeOffset(time, TimeSpan.Zero).ToUnixTimeSeconds().ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
