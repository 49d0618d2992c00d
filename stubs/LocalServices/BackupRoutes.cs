// Stand-in: the local backup service (GET and PUT /api/apf/backup, PUT /api/apf/backup/run and
// /api/apf/backup/stop). The real service uploads the sources to the vendor's cloud; this stand-in
// does the local part for real: it keeps the sources, sizes them by walking them on disk, and
// runs a backup over the following polls (Preparing, then BackingUp with a rising percent, then
// Completed with the file count, or CompletedEmpty when no file changed since the last run; a
// source that is gone ends the run after Preparing, Completed with an error). It uploads nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace LocalServices
{
    public class BackupRoutes : IRoutes
    {
        /// <summary>
        /// Polls of BackingUp a run takes; the percent rises by 100 / Steps at each.
        /// </summary>
        private const int Steps = 4;

        private static readonly Dictionary<string, string[]> Extensions = new Dictionary<string, string[]>
        {
            ["Pictures"] = new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".heic", ".raw" },
            ["Videos"] = new[] { ".mp4", ".avi", ".mov", ".mkv", ".wmv", ".mpg", ".mpeg", ".webm" },
            ["Audio"] = new[] { ".mp3", ".wav", ".flac", ".aac", ".ogg", ".wma", ".m4a" },
            ["Documents"] = new[] { ".txt", ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".odt", ".rtf", ".csv" },
            ["System"] = new[] { ".exe", ".dll", ".sys", ".msi", ".ini", ".cab", ".drv" },
        };

        private readonly object _lock = new object();
        private List<string> _sources = new List<string>();
        private string _state = "NotCreated";
        /// <summary>
        /// The state of the last finished run, shown again when a run is stopped.
        /// </summary>
        private string _finishedState = "NotCreated";
        private int _polls;
        private int _percent;
        /// <summary>
        /// Path, size and write time of each file: of the running backup, and of the last
        /// successful one.
        /// </summary>
        private Dictionary<string, string> _running;
        private Dictionary<string, string> _lastSucceeded;
        private DateTime? _lastSucceededDate;
        private int _totalFilesCount;
        private object _lastError;

        /// <summary>
        /// Bytes of the current sources on disk.
        /// </summary>
        public long SourcesSize
        {
            get
            {
                lock (_lock)
                {
                    return Files(_sources).Sum(file => file.Length);
                }
            }
        }

        public bool Handle(HttpListenerContext context, string path)
        {
            var method = context.Request.HttpMethod;
            lock (_lock)
            {
                if (path == "/api/apf/backup" && method == "GET")
                {
                    if (_state == "Progress")
                    {
                        Step();
                    }

                    Http.ReplyJson(context, Answer());
                }
                else if (path == "/api/apf/backup" && method == "PUT")
                {
                    var sources = Http.ReadJson<List<string>>(context);
                    if (sources == null)
                    {
                        Http.Reply(context, 400, "a JSON list of paths is expected");
                        return true;
                    }

                    _sources = sources;
                    Http.Reply(context, 200);
                }
                else if (path == "/api/apf/backup/run" && method == "PUT")
                {
                    if (_state == "Progress")
                    {
                        Http.Reply(context, 409, "a backup is running");
                        return true;
                    }

                    _state = "Progress";
                    _polls = 0;
                    _percent = 0;
                    Http.Reply(context, 200);
                }
                else if (path == "/api/apf/backup/stop" && method == "PUT")
                {
                    if (_state != "Progress")
                    {
                        Http.Reply(context, 409, "no backup is running");
                        return true;
                    }

                    _state = _finishedState;
                    Http.Reply(context, 200);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the running backup on by one poll: the first prepares (lists the files), the
        /// next Steps back them up, the one after ends the run. A source that is gone ends it with
        /// an error once the preparing poll has been answered.
        /// </summary>
        private void Step()
        {
            _polls++;
            var missing = _sources.FirstOrDefault(source => !File.Exists(source) && !Directory.Exists(source));
            if (_polls == 1)
            {
                _running = Files(_sources).ToDictionary(file => file.FullName, file => $"{file.Length}|{file.LastWriteTimeUtc.Ticks}");
            }
            else if (missing != null)
            {
                _lastError = new { category = "sourceNotFound", message = $"The backup source {missing} does not exist." };
                _state = _finishedState = "Completed";
            }
            else if (_polls <= Steps + 1)
            {
                _percent = (_polls - 1) * 100 / Steps;
            }
            else
            {
                var unchanged = _lastSucceeded != null && _lastSucceeded.Count == _running.Count &&
                                _running.All(file => _lastSucceeded.TryGetValue(file.Key, out var stamp) && stamp == file.Value);
                _state = _finishedState = unchanged ? "CompletedEmpty" : "Completed";
                _lastSucceeded = _running;
                _lastSucceededDate = DateTime.Now;
                _totalFilesCount = _running.Count;
                _lastError = null;
            }
        }

        private object Answer()
        {
            var files = Files(_sources).ToList();
            var sizes = Extensions.Keys.Concat(new[] { "Other" }).ToDictionary(kind => kind, kind => 0L);
            foreach (var file in files)
            {
                sizes[Extensions.FirstOrDefault(kind => kind.Value.Contains(file.Extension.ToLowerInvariant())).Key ?? "Other"] += file.Length;
            }

            return new
            {
                state = _state,
                sources = _sources.Select(source => new
                {
                    path = source,
                    type = File.Exists(source) ? "File" : "Folder",
                    size = Files(new[] { source }).Sum(file => file.Length)
                }),
                progress = new
                {
                    progressPercent = _state == "Progress" ? _percent : 0,
                    progressStage = _state != "Progress" ? "NotDefined" : _polls <= 1 ? "Preparing" : "BackingUp"
                },
                lastBackup = new { lastSucceededDate = _lastSucceededDate, totalFilesCount = _totalFilesCount, lastError = _lastError },
                sizes,
                totalSize = files.Sum(file => file.Length)
            };
        }

        /// <summary>
        /// The files of the sources, each once even when sources overlap; a source that is gone
        /// has none.
        /// </summary>
        private static IEnumerable<FileInfo> Files(IEnumerable<string> sources)
        {
            return sources.SelectMany(source => File.Exists(source)
                    ? new[] { new FileInfo(source) }
                    : Directory.Exists(source)
                        ? new DirectoryInfo(source).EnumerateFiles("*", SearchOption.AllDirectories)
                        : Enumerable.Empty<FileInfo>())
                .GroupBy(file => file.FullName)
                .Select(group => group.First());
        }
    }
}
