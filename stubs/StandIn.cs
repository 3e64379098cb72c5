// Stand-in for the servers the libraries talk to, which cannot be had here: the telemetry server
// (DrabeRex), the update server (EltaNo), and the licensing and analytics servers (SollaVan). It
// listens on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class StandInServer : IDisposable
    {
        private static readonly string[] RequiredFormFields = { "telemetry_type", "event_category", "event_action", "app_id" };
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _token;
        private readonly string _salt;
        private readonly string _catalogue;
        private readonly string _files;

        /// <summary>
        /// Every accepted telemetry event: the form values of one, or one element of a JSON array.
        /// </summary>
        public ConcurrentQueue<JObject> Telemetry { get; } = new ConcurrentQueue<JObject>();

        /// <summary>
        /// The query of every licensing request.
        /// </summary>
        public ConcurrentQueue<Dictionary<string, string>> LicensingQueries { get; } = new ConcurrentQueue<Dictionary<string, string>>();

        /// <summary>
        /// The query of every accepted analytics identify request.
        /// </summary>
        public ConcurrentQueue<Dictionary<string, string>> IdentifyQueries { get; } = new ConcurrentQueue<Dictionary<string, string>>();

        public string Host { get; }

        public StandInServer(int port, string token, string salt, string catalogue, string files)
        {
            _token = token;
            _salt = salt;
            _catalogue = catalogue;
            _files = files;
            Host = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Host + "/");
            _listener.Start();
            Task.Run(Loop);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: StandIn <port> <token> <salt> [catalogue.json] [files folder]");
                return;
            }

            var baseDir = AppContext.BaseDirectory;
            using (var server = new StandInServer(int.Parse(args[0]), args[1], args[2],
                       args.Length > 3 ? args[3] : Path.Combine(baseDir, "catalogue.json"),
                       args.Length > 4 ? args[4] : Path.Combine(baseDir, "files")))
            {
                Console.WriteLine("Listening on " + server.Host + "; Enter stops.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Answer(context.Response, 500, "{\"meta\":{\"status\":false},\"data\":[]}");
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
            if (request.HttpMethod == "POST" && segments.Length > 0 && segments[^1] == "telemetries")
            {
                Telemetries(request, response);
            }
            else if (segments.Length >= 5 && segments[^5] == "products" && segments[^3] == "programversions" && segments[^1] == "updates")
            {
                Updates(request, response, int.Parse(segments[^4]), double.Parse(segments[^2], CultureInfo.InvariantCulture));
            }
            else if (segments.Length >= 2 && segments[^2] == "files")
            {
                var file = Path.Combine(_files, Path.GetFileName(segments[^1]));
                if (File.Exists(file))
                {
                    Answer(response, 200, File.ReadAllBytes(file), "application/octet-stream");
                }
                else
                {
                    Answer(response, 404, "not found");
                }
            }
            else if (path.EndsWith("index.php") && request.QueryString["method"] == "isEnabled")
            {
                LicensingQueries.Enqueue(request.QueryString.AllKeys.ToDictionary(k => k, k => request.QueryString[k]));
                // A licence server stand-in always refuses.
                Answer(response, 200, "False");
            }
            else if (path.EndsWith("/identify"))
            {
                if (string.IsNullOrWhiteSpace(request.QueryString["email"]))
                {
                    Answer(response, 400, "email missing");
                    return;
                }

                IdentifyQueries.Enqueue(request.QueryString.AllKeys.ToDictionary(k => k, k => request.QueryString[k]));
                Answer(response, 200, string.Empty);
            }
            else
            {
                Answer(response, 404, "{\"meta\":{\"status\":false},\"data\":[]}");
            }
        }

        private void Telemetries(HttpListenerRequest request, HttpListenerResponse response)
        {
            const string refused = "{\"meta\":{\"status\":false},\"data\":[]}";
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var accepted = new List<JObject>();
            string signed;
            if (request.ContentType?.StartsWith("application/x-www-form-urlencoded") == true)
            {
                var pairs = body.Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split('=', 2))
                    .Select(p => (Key: WebUtility.UrlDecode(p[0]), Value: p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty))
                    .ToList();
                signed = string.Join(",", pairs.Select(p => p.Key + "=" + p.Value));
                var values = new JObject();
                pairs.ForEach(p => values[p.Key] = p.Value);
                accepted.Add(values);
            }
            else
            {
                signed = body;
                try
                {
                    accepted.AddRange(JArray.Parse(body).OfType<JObject>());
                }
                catch (Exception)
                {
                    Answer(response, 400, refused);
                    return;
                }
            }

            if (request.QueryString["access_token"] != _token || request.Headers["x-abs-hash"] != Md5(signed + _salt))
            {
                Answer(response, 403, refused);
                return;
            }

            if (accepted.Count == 0 || !accepted.All(IsComplete))
            {
                Answer(response, 400, refused);
                return;
            }

            accepted.ForEach(Telemetry.Enqueue);
            Answer(response, 201, "{\"meta\":{\"status\":true},\"data\":[]}");
        }

        /// <summary>
        /// One event sent at once needs its type, category, action and app id; a stored batch
        /// needs its app id and events that each have a category and an action.
        /// </summary>
        private static bool IsComplete(JObject item)
        {
            if (item["events"] is JArray events)
            {
                return item.Value<int?>("appId") > 0 && events.Count > 0 &&
                       events.All(e => !string.IsNullOrWhiteSpace((string)e["category"]) && !string.IsNullOrWhiteSpace((string)e["action"]));
            }

            return RequiredFormFields.All(f => !string.IsNullOrWhiteSpace((string)item[f])) && int.TryParse((string)item["app_id"], out var appId) && appId > 0;
        }

        /// <summary>
        /// Answers with the newest catalogue version of the product that is newer than the asked
        /// one, its url pointing at this stand-in's files route; none gives an empty list.
        /// </summary>
        private void Updates(HttpListenerRequest request, HttpListenerResponse response, int productId, double version)
        {
            var newest = JObject.Parse(File.ReadAllText(_catalogue))["products"]
                .Where(p => (int)p["productId"] == productId)
                .SelectMany(p => p["versions"])
                .Where(v => (double)v["version"] > version)
                .OrderByDescending(v => (double)v["version"])
                .FirstOrDefault();
            var updates = new JArray();
            if (newest != null)
            {
                updates.Add(new JObject
                {
                    ["product"] = new JObject { ["productId"] = productId },
                    ["version"] = newest["version"],
                    ["type"] = newest["type"],
                    ["url"] = $"{Host}/files/{Uri.EscapeDataString((string)newest["file"])}"
                });
            }

            Answer(response, 200, new JObject
            {
                ["meta"] = new JObject { ["status"] = true },
                ["data"] = new JObject { ["updates"] = updates }
            }.ToString());
        }

        private static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static void Answer(HttpListenerResponse response, int status, string body)
        {
            Answer(response, status, Encoding.UTF8.GetBytes(body), "application/json");
        }

        private static void Answer(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
