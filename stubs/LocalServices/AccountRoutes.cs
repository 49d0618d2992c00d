// Stand-in: the product's local account service (/api/apf/account...), which AccountClient's
// LoginService reaches at http://localhost:9110/. It keeps the sign-in state of this machine in
// memory: a full login by a refresh token or a partial login by a cipher that the cloud sign-in
// stand-in issued, the quota of that cloud account, the usage (the bytes of the backup's sources),
// links signed with the session, and a long poll that answers when the state changes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace LocalServices
{
    public class AccountRoutes : IRoutes
    {
        private const string BasePath = "/api/apf/account";

        private readonly CloudSignInRoutes _cloud;
        private readonly Func<long> _backupSourcesSize;
        private readonly object _lock = new object();

        private string _state = "LoggedOut";
        private CloudAccount _account;
        private string _session;
        private long _usage;
        private ulong _quota;
        private DateTime _quotaLastSuccess;
        private long _timestamp = DateTime.UtcNow.Ticks;

        public AccountRoutes(CloudSignInRoutes cloud, Func<long> backupSourcesSize)
        {
            _cloud = cloud;
            _backupSourcesSize = backupSourcesSize;
        }

        public bool Handle(HttpListenerContext context, string path)
        {
            var method = context.Request.HttpMethod;
            if (method == "GET" && path == BasePath)
            {
                Poll(context);
            }
            else if (method == "PUT" && path == BasePath + "/login")
            {
                var body = JObject.Parse(Http.ReadBody(context));
                var account = body["refreshToken"] != null
                                  ? _cloud.AccountByRefreshToken((string)body["refreshToken"])
                                  : _cloud.AccountByCipher((string)body["cipher"]);
                if (account == null)
                {
                    Http.Reply(context, 401);
                    return true;
                }

                Change(() =>
                {
                    if (_account != account)
                    {
                        _usage = 0;
                        _quota = 0;
                        _quotaLastSuccess = DateTime.MinValue;
                    }

                    _account = account;
                    _session = Guid.NewGuid().ToString("N");
                    _state = body["refreshToken"] != null ? "LoggedIn" : "PartiallyLoggedIn";
                });
                Http.Reply(context, 200);
            }
            else if (method == "DELETE" && path == BasePath + "/login")
            {
                Change(() =>
                {
                    _state = "LoggedOut";
                    _account = null;
                    _session = null;
                });
                Http.Reply(context, 200);
            }
            else if (method == "PUT" && path == BasePath + "/quota")
            {
                Http.Reply(context, Change(() =>
                {
                    _quota = _account.Quota;
                    _quotaLastSuccess = DateTime.UtcNow;
                }, true) ? 200 : 409);
            }
            else if (method == "PUT" && path == BasePath + "/usage")
            {
                Http.Reply(context, Change(() => _usage = _backupSourcesSize(), true) ? 200 : 409);
            }
            else if (method == "PUT" && path == BasePath + "/link")
            {
                ReplyLink(context, (string)JObject.Parse(Http.ReadBody(context))["link"]);
            }
            else if (method == "GET" && path.StartsWith(BasePath + "/link/"))
            {
                ReplyLink(context, $"{_cloud.BaseAddress}/{path.Substring(BasePath.Length + "/link/".Length)}");
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Answers at once when the caller's timestamp is not the state's, otherwise when the state
        /// changes or the timeout (such as 5m, 1s or 1m30s) runs out.
        /// </summary>
        private void Poll(HttpListenerContext context)
        {
            long.TryParse(context.Request.QueryString["timestamp"], out var seen);
            var timeout = TimeSpan.Zero;
            foreach (Match part in Regex.Matches(context.Request.QueryString["timeout"] ?? "", @"(\d+)([ms])"))
            {
                timeout += TimeSpan.FromSeconds(int.Parse(part.Groups[1].Value) * (part.Groups[2].Value == "m" ? 60 : 1));
            }

            object info;
            lock (_lock)
            {
                var deadline = DateTime.UtcNow + timeout;
                while (_timestamp == seen && deadline > DateTime.UtcNow && Monitor.Wait(_lock, deadline - DateTime.UtcNow))
                {
                }

                info = new
                {
                    state = _state,
                    email = _account?.Email,
                    usage = _usage,
                    quota = _quota,
                    quotaUpdated = new { lastSuccess = _quotaLastSuccess },
                    timestamp = _timestamp,
                    cloudType = _account?.CloudType ?? "General"
                };
            }

            Http.ReplyJson(context, info);
        }

        /// <summary>
        /// Answers the link with the session of the signed-in account added to its query.
        /// </summary>
        private void ReplyLink(HttpListenerContext context, string link)
        {
            string session;
            lock (_lock)
            {
                session = _session;
            }

            if (session == null)
            {
                Http.Reply(context, 409);
                return;
            }

            var builder = new UriBuilder(link);
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["session"] = session;
            builder.Query = query.ToString();
            Http.ReplyJson(context, new Dictionary<string, string> { ["link"] = builder.Uri.ToString() });
        }

        /// <summary>
        /// Applies a change to the state, stamps it and wakes the long polls. A change that needs a
        /// signed-in account does nothing without one and gives false.
        /// </summary>
        private bool Change(Action change, bool needsAccount = false)
        {
            lock (_lock)
            {
                if (needsAccount && _account == null)
                {
                    return false;
                }

                change();
                _timestamp++;
                Monitor.PulseAll(_lock);
                return true;
            }
        }
    }
}
