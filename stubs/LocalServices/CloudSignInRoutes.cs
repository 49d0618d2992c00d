// Stand-in: the outside cloud sign-in service that AccountClient's LoginService reaches at the
// addresses of AccountClient.Properties.Settings (a plain stand-in of a sign-in service). Under
// /cloud it serves the XML RPC actions (/cloud/rpc/{version}), the account lookup
// (/cloud/api/1/accounts/?login=) and the identity server's password grant
// (/cloud/api/idp/v1/token). Accounts live in memory; passwords are checked by their MD5; the
// requests' Sign is left unchecked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace LocalServices
{
    public class CloudAccount
    {
        public string Email;
        public string PasswordMd5;
        public ulong Quota;
        public string CloudType;
    }

    public class CloudSignInRoutes : IRoutes
    {
        public const ulong NewAccountQuota = 5UL * 1024 * 1024 * 1024;
        private const string BasePath = "/cloud";

        private readonly object _lock = new object();
        private readonly Dictionary<string, CloudAccount> _accounts = new Dictionary<string, CloudAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, CloudAccount> _byRefreshToken = new Dictionary<string, CloudAccount>();
        private readonly Dictionary<string, CloudAccount> _byCipher = new Dictionary<string, CloudAccount>();

        /// <param name="prefix">the host's address, for example http://localhost:9110/</param>
        public CloudSignInRoutes(string prefix)
        {
            BaseAddress = prefix.TrimEnd('/') + BasePath;
        }

        /// <summary>The address of the identity server and of the web pages of the accounts.</summary>
        public string BaseAddress { get; }

        public CloudAccount AccountByRefreshToken(string token) => Find(_byRefreshToken, token);

        public CloudAccount AccountByCipher(string cipher) => Find(_byCipher, cipher);

        public bool Handle(HttpListenerContext context, string path)
        {
            var method = context.Request.HttpMethod;
            if (method == "POST" && path.StartsWith(BasePath + "/rpc/"))
            {
                Rpc(context);
            }
            else if (method == "GET" && path == BasePath + "/api/1/accounts")
            {
                var account = Find(_accounts, context.Request.QueryString["login"]);
                if (account == null)
                {
                    Http.Reply(context, 404);
                }
                else
                {
                    Http.ReplyJson(context, new Dictionary<string, string> { ["serverUrl"] = BaseAddress });
                }
            }
            else if (method == "POST" && path == BasePath + "/api/idp/v1/token")
            {
                var form = HttpUtility.ParseQueryString(Http.ReadBody(context));
                var account = Find(_accounts, form["username"]);
                if (form["grant_type"] != "password" || account == null || account.PasswordMd5 != Md5(form["password"]))
                {
                    Http.ReplyJson(context, new Dictionary<string, string> { ["error"] = "invalid_grant" }, 400);
                    return true;
                }

                Http.ReplyJson(context, new Dictionary<string, string> { ["refresh_token"] = Issue(_byRefreshToken, account) });
            }
            else
            {
                return false;
            }

            return true;
        }

        private void Rpc(HttpListenerContext context)
        {
            var request = XDocument.Parse(Http.ReadBody(context)).Root;
            var action = (string)request?.Element("Action");
            var data = request?.Element("Data")?.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)
                       ?? new Dictionary<string, string>();
            data.TryGetValue("EmailAddress", out var email);
            data.TryGetValue("Password", out var password);
            var account = Find(_accounts, email);

            if (action == "CreateAccount")
            {
                bool created;
                lock (_lock)
                {
                    created = !_accounts.ContainsKey(email);
                    if (created)
                    {
                        _accounts[email] = new CloudAccount { Email = email, PasswordMd5 = Md5(password), Quota = NewAccountQuota, CloudType = "General" };
                    }
                }

                RpcReply(context, created ? "ok" : "exists", created ? "Account created" : "Account exists");
            }
            else if (account == null || account.PasswordMd5 != password)
            {
                RpcReply(context, "badcredentials");
            }
            else if (action == "Login")
            {
                RpcReply(context, "ok", "Account is active", new XElement("PlatformAccountStatus", "active"));
            }
            else if (action == "GetRedirect")
            {
                RpcReply(context, "ok", "Redirect", new XElement("Url", $"{BaseAddress}/redirect?cipher={Issue(_byCipher, account)}"));
            }
            else if (action == "GetCloudStatus")
            {
                // Accounts are active at once here, so a login may be tried without waiting.
                RpcReply(context, "ok", "Cloud is available", new XElement("NextCall", 0));
            }
            else
            {
                RpcReply(context, "unknownaction");
            }
        }

        private static void RpcReply(HttpListenerContext context, string status, string description = "", params XElement[] data)
        {
            var answer = new XElement("ResponseRPC", new XElement("Status", status), new XElement("Description", description), new XElement("Data", data));
            Http.Reply(context, 200, answer.ToString(), "text/xml");
        }

        private string Issue(Dictionary<string, CloudAccount> secrets, CloudAccount account)
        {
            var secret = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                secrets[secret] = account;
            }

            return secret;
        }

        private CloudAccount Find(Dictionary<string, CloudAccount> map, string key)
        {
            lock (_lock)
            {
                return key != null && map.TryGetValue(key, out var account) ? account : null;
            }
        }

        private static string Md5(string value)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? "")).Select(b => b.ToString("x2")));
            }
        }
    }
}
