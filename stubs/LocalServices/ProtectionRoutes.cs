// Stand-in: the product's local active-protection service (routes api/ap/...), which watches this
// machine's processes. It keeps its settings, alerts, restores and process lists in memory. Alerts
// are raised by RaiseAlert: at start from the JSON array in the file of the option alerts=<path>,
// or by a test. An alert is the service's alert JSON ("type", "path", ...) with an optional
// "affectedFiles" array of paths. While a suspiciousProcess alert is open, its process is on the
// watched list. The statistics are one sample a second from the start, none while the session is
// off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace LocalServices
{
    /// <summary>
    /// Serves every path under /api/ap/ while holding one lock, answering 404 there for any route
    /// or method it does not know. RaiseAlert deep-copies the alert, moves its affectedFiles out
    /// into the alert's file list, gives it the next id counting from 1, adds that id to the newest
    /// sample's historyBlocked and, for a suspiciousProcess alert with a path, puts that path on
    /// the watched list. The constructor takes a first sample before raising the file's alerts, so
    /// a newest sample always exists for that step. Deleting an alert, or resolving it with an
    /// allow or terminate action, takes a suspicious process off the watched list; the list actions
    /// also copy the alert's image fields onto the white or black list and drop the path from the
    /// other one. RestoreFiles marks the alert and each of its files in progress, and the next
    /// restore poll reports that and then settles each file by whether it exists. Statistics hands
    /// back the newest count samples, with count defaulting to 1.
    /// </summary>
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
        /// <summary>One sample a second: total processes, watched processes, ids of the alerts raised in it.</summary>
        private readonly List<JObject> _samples = new List<JObject>();
        private readonly Timer _sampler;
        private readonly Dictionary<string, Dictionary<string, JObject>> _lists = new Dictionary<string, Dictionary<string, JObject>>
        {
            ["white"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase),
            ["black"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase),
            ["watched"] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase)
        };
        private int _lastId;

        public ProtectionRoutes(IDictionary<string, string> options)
        {
            Sample();
            _sampler = new Timer(_ => Sample(), null, 1000, 1000);
            if (options.TryGetValue("alerts", out var file))
            {
                foreach (JObject alert in JArray.Parse(File.ReadAllText(file)))
                {
                    RaiseAlert(alert);
                }
            }
        }

        private void Sample()
        {
            var total = System.Diagnostics.Process.GetProcesses().Length;
            lock (_lock)
            {
                _samples.Add(new JObject
                {
                    ["totalProcesses"] = total,
                    ["watchedProcesses"] = _lists["watched"].Count,
                    ["historyBlocked"] = new JArray()
                });
            }
        }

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
                ((JArray)_samples.Last()["historyBlocked"]).Add(id);
                if ((string)json["type"] == "suspiciousProcess")
                {
                    Put(json, "watched");
                }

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
                Unwatch(alert);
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
                        Unwatch(alert);
                        break;
                    case "AllowAndWhiteList":
                        Unwatch(alert);
                        Put(alert.Json, "white", "black");
                        break;
                    case "TerminateAndBlackList":
                        Unwatch(alert);
                        Put(alert.Json, "black", "white");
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

        /// <summary>An alert's path joins the list with the alert's process fields and leaves the other list.</summary>
        private void Put(JObject alert, string list, string other = null)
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
                if (other != null)
                {
                    _lists[other].Remove(path);
                }
            }
        }

        /// <summary>A suspicious process alert that is resolved or deleted takes its process off the watched list.</summary>
        private void Unwatch(RaisedAlert alert)
        {
            if ((string)alert.Json["type"] == "suspiciousProcess" && alert.Json["path"] != null)
            {
                _lists["watched"].Remove((string)alert.Json["path"]);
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

        /// <summary>The last count samples, the newest last; none while the session is off.</summary>
        private IEnumerable<JObject> Statistics(int count)
        {
            return (bool)_settings["sessionEnabled"] ? _samples.Skip(Math.Max(0, _samples.Count - count)).ToList() : new List<JObject>();
        }
    }
}
