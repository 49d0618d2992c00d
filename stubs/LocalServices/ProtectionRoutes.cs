// Stand-in: the product's local active-protection service (routes api/ap/...), which watches this
// machine's processes. It keeps its settings, alerts, restores and process lists in memory. Alerts
// are raised by RaiseAlert: at start from the JSON array in the file of the option alerts=<path>,
// or by a test. An alert is the service's alert JSON ("type", "path", ...) with an optional
// "affectedFiles" array of paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace LocalServices
{
    public class ProtectionRoutes : IRoutes
    {
        /// <summary>Alert fields that also describe a process image, copied when an alert's path joins a list.</summary>
        private static readonly string[] ImageKeys = { "iterant", "hash", "name", "vendor", "iconUrls", "isCritical", "isInjection", "canBeBlackListed" };

        private class RaisedAlert
        {
            public JObject Json;
            public List<string> Files;
            public string Restore = "NotStarted";
            public Dictionary<string, string> FileStatuses;
        }

        private readonly object _lock = new object();
        private readonly JObject _settings = new JObject
        {
            ["autoFileRestore"] = false,
            ["fileProtectionEnabled"] = true,
            ["selfDefenseEnabled"] = true,
            ["sessionEnabled"] = true,
            ["backupAccessTrustTimeout"] = 0
        };
        private readonly SortedDictionary<int, RaisedAlert> _alerts = new SortedDictionary<int, RaisedAlert>();
        private readonly List<Tuple<long, int>> _raised = new List<Tuple<long, int>>();
        private readonly Dictionary<string, Dictionary<string, JObject>> _lists = new Dictionary<string, Dictionary<string, JObject>>
        {
            ["white"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase),
            ["black"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase),
            ["watched"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase)
        };
        private int _lastId;

        public ProtectionRoutes(IDictionary<string, string> options)
        {
            if (options.TryGetValue("alerts", out var file))
            {
                foreach (JObject alert in JArray.Parse(File.ReadAllText(file)))
                {
                    RaiseAlert(alert);
                }
            }
        }

        private static long Second(DateTime time) => time.Ticks / TimeSpan.TicksPerSecond;

        /// <summary>Raises an alert now and returns its id.</summary>
        public int RaiseAlert(JObject alert)
        {
            var json = (JObject)alert.DeepClone();
            var files = json["affectedFiles"]?.ToObject<List<string>>() ?? new List<string>();
            json.Remove("affectedFiles");
            lock (_lock)
            {
                var id = ++_lastId;
                json["uniqueId"] = id;
                _alerts[id] = new RaisedAlert { Json = json, Files = files };
                _raised.Add(Tuple.Create(Second(DateTime.Now), id));
                return id;
            }
        }

        public bool Handle(HttpListenerContext context, string path)
        {
            if (!path.StartsWith("/api/ap/"))
            {
                return false;
            }

            var parts = path.Substring("/api/ap/".Length).Split('/');
            var method = context.Request.HttpMethod;
            lock (_lock)
            {
                if (parts[0] == "heartbeat" && parts.Length == 1 && method == "GET")
                {
                    Http.Reply(context, 200);
                }
                else if (parts[0] == "settings" && parts.Length == 1 && method == "GET")
                {
                    Http.ReplyJson(context, _settings);
                }
                else if (parts[0] == "settings" && parts.Length == 1 && method == "PUT")
                {
                    _settings.Merge(JObject.Parse(Http.ReadBody(context)));
                    Http.Reply(context, 200);
                }
                else if (parts[0] == "alerts" && parts.Length == 1 && method == "GET")
                {
                    Http.ReplyJson(context, _alerts.Values.Select(alert => alert.Json));
                }
                else if (parts[0] == "alerts" && parts.Length >= 2 && int.TryParse(parts[1], out var id) && _alerts.TryGetValue(id, out var alert))
                {
                    Alert(context, method, parts.Length > 2 ? parts[2] : null, id, alert);
                }
                else if (parts[0] == "statistics" && parts.Length == 1 && method == "GET")
                {
                    Http.ReplyJson(context, Statistics(int.Parse(context.Request.QueryString["count"] ?? "1")));
                }
                else if (parts[0] == "processes" && parts.Length == 2 && _lists.TryGetValue(parts[1], out var list))
                {
                    Processes(context, method, list);
                }
                else
                {
                    Http.Reply(context, 404);
                }
            }

            return true;
        }

        private void Alert(HttpListenerContext context, string method, string part, int id, RaisedAlert alert)
        {
            if (part == null && method == "DELETE")
            {
                _alerts.Remove(id);
                Http.Reply(context, 200);
            }
            else if (part == null && method == "PUT")
            {
                var action = (string)JObject.Parse(Http.ReadBody(context))["action"];
                switch (action)
                {
                    case "AllowOnce":
                    case "TerminateOnce":
                        break;
                    case "AllowAndWhiteList":
                        Put(alert.Json, "white");
                        break;
                    case "TerminateAndBlackList":
                        Put(alert.Json, "black");
                        break;
                    case "RestoreFiles":
                        alert.Restore = "InProgress";
                        alert.FileStatuses = alert.Files.ToDictionary(file => file, file => "InProgress");
                        break;
                    default:
                        Http.Reply(context, 400, $"unknown action {action}");
                        return;
                }

                Http.Reply(context, 200);
            }
            else if (part == "files" && method == "GET")
            {
                Http.ReplyJson(context, alert.Files.Select(file => new JObject
                {
                    ["path"] = file,
                    ["restoreStatus"] = alert.FileStatuses?[file] ?? "NotStarted"
                }));
            }
            else if (part == "restore" && method == "GET")
            {
                Http.ReplyJson(context, new JObject { ["status"] = alert.Restore });
                // The restore is seen in progress by one poll and has finished by the next.
                if (alert.Restore == "InProgress")
                {
                    alert.Restore = "Finished";
                    alert.FileStatuses = alert.Files.ToDictionary(file => file, file => File.Exists(file) ? "Succeeded" : "Failed");
                }
            }
            else
            {
                Http.Reply(context, 404);
            }
        }

        /// <summary>An alert's path joins the list with the alert's process fields.</summary>
        private void Put(JObject alert, string list)
        {
            var path = (string)alert["path"];
            if (path != null)
            {
                var image = new JObject { ["path"] = path };
                foreach (var key in ImageKeys.Where(key => alert[key] != null))
                {
                    image[key] = alert[key].DeepClone();
                }

                _lists[list][path] = image;
            }
        }

        private void Processes(HttpListenerContext context, string method, Dictionary<string, JObject> list)
        {
            if (method == "GET")
            {
                Http.ReplyJson(context, list.Values.Select(Image));
            }
            else if (method == "PUT")
            {
                var body = JObject.Parse(Http.ReadBody(context));
                foreach (var path in Paths(body["additions"]).Where(path => !list.ContainsKey(path)))
                {
                    list[path] = new JObject { ["path"] = path, ["canBeBlackListed"] = true };
                }

                foreach (var path in Paths(body["removals"]))
                {
                    list.Remove(path);
                }

                Http.Reply(context, 200);
            }
            else
            {
                Http.Reply(context, 404);
            }
        }

        private static IEnumerable<string> Paths(JToken entries)
            => entries?.Type == JTokenType.Array ? entries.Select(entry => (string)entry["path"]) : Enumerable.Empty<string>();

        /// <summary>A list entry with its name and the ids of this machine's processes of that name.</summary>
        private static JObject Image(JObject entry)
        {
            var image = (JObject)entry.DeepClone();
            var path = (string)entry["path"];
            image["name"] = image["name"] ?? Path.GetFileName(path);
            image["pids"] = new JArray(System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path)).Select(process => process.Id));
            return image;
        }

        /// <summary>One sample a second for the last count seconds, the newest last.</summary>
        private IEnumerable<JObject> Statistics(int count)
        {
            var now = Second(DateTime.Now);
            var total = System.Diagnostics.Process.GetProcesses().Length;
            return Enumerable.Range(0, count).Select(index => now - count + 1 + index).Select(second => new JObject
            {
                ["totalProcesses"] = total,
                ["watchedProcesses"] = _lists["watched"].Count,
                ["historyBlocked"] = new JArray(_raised.Where(raised => raised.Item1 == second).Select(raised => raised.Item2))
            }).ToList();
        }
    }
}
