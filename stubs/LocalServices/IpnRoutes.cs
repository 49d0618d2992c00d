// Stand-in: the local service's in-product notice campaigns (/api/apf/ipn/campaigns,
// /api/apf/campaigns/{id}). The campaigns come from a JSON file (option campaigns=<path>): an array
// of objects with the client's fields (id, link, title, text, button, icon) and optional filter
// fields major, minor, build, lang (numbers) and prepublish (bool); a campaign fits a request when
// each filter field it has equals the request's value. The list answers 202 once after a start or
// a load, while the service prepares it.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace LocalServices
{
    public class IpnRoutes : IRoutes
    {
        private const string ListPath = "/api/apf/ipn/campaigns";
        private const string ItemPath = "/api/apf/campaigns";
        private readonly object _lock = new object();
        private List<Campaign> _campaigns = new List<Campaign>();
        private bool _preparing = true;

        public IpnRoutes(IDictionary<string, string> options)
        {
            if (options.TryGetValue("campaigns", out var path))
            {
                Load(path);
            }
        }

        /// <summary>Replaces the campaigns with those of the file; the list is prepared anew.</summary>
        public void Load(string path)
        {
            var campaigns = JsonConvert.DeserializeObject<List<Campaign>>(File.ReadAllText(path));
            lock (_lock)
            {
                _campaigns = campaigns;
                _preparing = true;
            }
        }

        public bool Handle(HttpListenerContext context, string path)
        {
            var method = context.Request.HttpMethod;
            lock (_lock)
            {
                if (path == ListPath && method == "GET")
                {
                    if (_preparing)
                    {
                        _preparing = false;
                        Http.Reply(context, 202);
                    }
                    else
                    {
                        Http.ReplyJson(context, _campaigns.Where(c => c.Fits(context.Request.QueryString)).ToList());
                    }

                    return true;
                }

                if (path.StartsWith(ItemPath + "/") && method == "GET")
                {
                    var campaign = Find(path, ItemPath);
                    if (campaign != null && campaign.Fits(context.Request.QueryString))
                    {
                        Http.ReplyJson(context, campaign);
                    }
                    else
                    {
                        Http.Reply(context, 404);
                    }

                    return true;
                }

                if (path.StartsWith(ListPath + "/") && method == "DELETE")
                {
                    var campaign = Find(path, ListPath);
                    Http.Reply(context, campaign != null && _campaigns.Remove(campaign) ? 200 : 404);
                    return true;
                }
            }

            return false;
        }

        private Campaign Find(string path, string prefix)
        {
            return ulong.TryParse(path.Substring(prefix.Length + 1), out var id)
                ? _campaigns.FirstOrDefault(c => c.Id == id)
                : null;
        }

        public class Campaign
        {
            [JsonProperty("id")] public ulong Id;
            [JsonProperty("link")] public string Link;
            [JsonProperty("title")] public string Title;
            [JsonProperty("text")] public string Text;
            [JsonProperty("button")] public string Button;
            [JsonProperty("icon")] public int Icon;
            [JsonProperty("major")] public int? Major;
            [JsonProperty("minor")] public int? Minor;
            [JsonProperty("build")] public int? Build;
            [JsonProperty("lang")] public int? Lang;
            [JsonProperty("prepublish")] public bool? Prepublish;

            public bool Fits(NameValueCollection query)
            {
                return Matches(Major, query["major"]) && Matches(Minor, query["minor"])
                    && Matches(Build, query["build"]) && Matches(Lang, query["lang"])
                    && (Prepublish == null || Prepublish == (query["prepublish"] == "1"));
            }

            private static bool Matches(int? value, string requested)
                => value == null || value.ToString() == requested;
        }
    }
}
