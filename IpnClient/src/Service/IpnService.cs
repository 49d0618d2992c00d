/*
 * Talks to the campaign web service over one HttpClient, which the static constructor builds once
 * with the current user's credentials and a logging handler. The two read calls build an absolute
 * URI from the configured service address, with a fixed path and a query made from IpnSettings,
 * and then deserialize the JSON body. DeleteIpn uses a relative path against the client's base
 * address instead. A non-success reply gives null or false rather than an exception, except that a
 * 202 Accepted on the list call throws IpnNotReadyException so that the poller can retry sooner.
 */
using IpnClient.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IpnClient.ViewModel;
using Utils;
using IpnClient.REST;
using Newtonsoft.Json;

namespace IpnClient.Service
{
    class IpnService : IIpnService
    {
        private static Logger Logger;
        /// <summary>
        /// Static, so every IpnService instance sends its requests through this one client and its
        /// handlers.
        /// </summary>
        static HttpClient Client;

        static IpnService()
        {
            Logger = NLog.LogManager.GetCurrentClassLogger();
            // The Uri constructor throws if ServiceUri is not an absolute URI, which makes the
            // type initializer fail, so every later use of IpnService throws as well.
            var uri = new Uri(Settings.Default.ServiceUri);
            // Requests pass through LoggingHandler first and then through the WebRequestHandler,
            // which sends the current user's default credentials.
            Client = new HttpClient(
                new LoggingHandler(new WebRequestHandler { UseDefaultCredentials = true, UnsafeAuthenticatedConnectionSharing = true },
                Logger, null));
             
            // Only relative requests depend on BaseAddress, and here that is only DeleteIpn; the
            // GET calls pass absolute URIs.
            Client.BaseAddress = uri;

            Client.DefaultRequestHeaders.Connection.Clear();
            Client.DefaultRequestHeaders.Connection.Add("Keep-Alive");
            
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        static string GetSettingParams(IpnSettings settings)
        {
            // The empty collection's ToString URL-encodes and joins the pairs. For example, Build
            // 1.2.3, Language 1033 and Prepublish true give
            // major=1&minor=2&build=3&lang=1033&prepublish=1. A two-part Version sends build=-1.
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add(new NameValueCollection
            {
                ["major"] = $"{settings.Build.Major}",
                ["minor"] = $"{settings.Build.Minor}",
                ["build"] = $"{settings.Build.Build}",
                ["lang"] = $"{settings.Language}",
                ["prepublish"] = settings.Prepublish ? "1" : "0"
            });

            return query.ToString();
        }

        public async Task<IpnCompaign> GetIpn(UInt64 id, IpnSettings settings, CancellationToken token = default(CancellationToken))
        {
            // Setting Path replaces any path in ServiceUri, so only the scheme, host and port come
            // from the setting.
            UriBuilder builder = new UriBuilder(Settings.Default.ServiceUri)
            {
                Path = $"/api/apf/campaigns/{id}",
                Query = GetSettingParams(settings)
            };
            IpnCompaign data = null;

            using (HttpResponseMessage response = await Client.GetAsync(builder.Uri, token))
            {
                // A non-success status leaves data null, so callers get null rather than an
                // exception, while network failures and cancellation still throw from GetAsync.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<IpnCompaign>(json);
                }
            }

            return data;
        }

        public async Task<List<IpnCompaign>> GetIpnCampaigns(IpnSettings settings, CancellationToken token = default(CancellationToken))
        {
            UriBuilder builder = new UriBuilder(Settings.Default.ServiceUri)
            {
                Path = "/api/apf/ipn/campaigns",
                Query = GetSettingParams(settings)
            };
            
            using (HttpResponseMessage response = await Client.GetAsync(builder.Uri, token))
            {
                // 202 Accepted means the server is still preparing the list; the poller catches
                // this exception and then waits the shorter polling delay.
                if (response.StatusCode == HttpStatusCode.Accepted)
                {
                    throw new IpnNotReadyException("IPN compaign request is on go. Please wait.");
                }

                if (!response.IsSuccessStatusCode)
                {
                    // SetCompaigns treats a null list as "no campaigns" and clears the shown list.
                    return null;
                }

                var json = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<IpnCompaign>>(json);
            }
        }

        public async Task<bool> DeleteIpn(ulong id, CancellationToken token = default(CancellationToken))
        {
            // The relative path is resolved against the BaseAddress set in the static constructor.
            using (var response = await Client.DeleteAsync($"/api/apf/ipn/campaigns/{id}", token))
            {
                return response.IsSuccessStatusCode;
            }
        }
    }
}
