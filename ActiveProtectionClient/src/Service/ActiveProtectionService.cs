/*
 * Reads and changes the local protection service over HTTP: its settings, alerts with their files
 * and restore status, statistics and the process-image lists. All calls share one static
 * HttpClient, built once by the static constructor with its base address taken from the ServiceUri
 * setting. Most public members are one-line routes through the Get and Put helpers. DeleteAlert,
 * GetRestoreStatus and GetHeartbeat call the client directly because each treats the answer its
 * own way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ActiveProtectionClient.REST;
using Newtonsoft.Json;
using NLog;
using Utils;

namespace ActiveProtectionClient.Service
{
    /// <summary>
    /// JSON client of the local protection service at Properties.Settings.ServiceUri, using Windows
    /// default credentials. Reads give null on a non-success answer; changes give its success.
    /// </summary>
    public class ActiveProtectionService : IActiveProtectionService
    {
        /// <summary>
        /// Static, so every instance logs and sends through the same logger and client.
        /// </summary>
        private static Logger Logger;
        static HttpClient Client;

        /// <summary>
        /// Runs once, before the first use of the class; if ServiceUri is not an absolute URI the
        /// Uri constructor throws, and every later use of the type fails with a
        /// TypeInitializationException.
        /// </summary>
        static ActiveProtectionService()
        {
            Logger = NLog.LogManager.GetCurrentClassLogger();
            // Each request passes through LoggingHandler, given this class's logger, and then
            // through the WebRequestHandler, which sends the current Windows user's credentials
            // and lets authenticated connections be reused across requests.
            Client = new HttpClient(
                new LoggingHandler(new WebRequestHandler { UseDefaultCredentials = true, UnsafeAuthenticatedConnectionSharing = true },
                Logger, null));

            // Paths below have no leading slash, so they resolve under any path part of ServiceUri
            // rather than from the host root.
            Client.BaseAddress = new Uri(Properties.Settings.Default.ServiceUri);

            // The Connection header is cleared first so Keep-Alive is the only value sent.
            Client.DefaultRequestHeaders.Connection.Clear();
            Client.DefaultRequestHeaders.Connection.Add("Keep-Alive");

            // Accept is cleared first so application/json is the only type asked for.
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// The class constraint lets a non-success status give null. The converters go straight to
        /// the deserializer for types that need custom reading, as GetAlerts and GetGraphs pass.
        /// Transport errors and cancellation are not caught here, so they reach the caller.
        /// </summary>
        private static async Task<T> Get<T>(string path, CancellationToken token, params JsonConverter[] converters) where T : class
        {
            using (var response = await Client.GetAsync(path, token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var json = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(json, converters);
            }
        }

        /// <summary>
        /// Serializes the body with default Json.NET settings and gives only whether the status
        /// code was a success; exceptions are not caught.
        /// </summary>
        private static async Task<bool> Put(string path, object body, CancellationToken token)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (var response = await Client.PutAsync(path, content, token))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// The list name is the enum member's name in lower case, so a member named Xyz maps to
        /// api/ap/processes/xyz.
        /// </summary>
        private static string ListPath(ProcessImageListType type) => $"api/ap/processes/{type.ToString().ToLowerInvariant()}";

        /// <summary>
        /// Wraps each path in its own entry; an empty list gives an empty list.
        /// </summary>
        private static List<ProcessImageToPut> ToPut(List<string> paths) => paths.Select(path => new ProcessImageToPut { Path = path }).ToList();

        public Task<Settings> GetSettings(CancellationToken token) => Get<Settings>("api/ap/settings", token);

        public Task<bool> SetEnabled(bool enabled, CancellationToken token)
            => Put("api/ap/settings", new SettingsForTurnOnOff { SessionEnabled = enabled }, token);

        public Task<List<Alert>> GetAlerts(CancellationToken token) => Get<List<Alert>>("api/ap/alerts", token, new AlertJsonConverter());

        /// <summary>
        /// The count goes into the query string as given, so zero or a negative number reaches the
        /// service unchanged.
        /// </summary>
        public Task<List<StatisticsData>> GetGraphs(int count, CancellationToken token)
            => Get<List<StatisticsData>>($"api/ap/statistics?count={count}", token, new ProcessDataJsonConverter());

        public Task<bool> ResolveAlert(int id, AlertActionType actionType, CancellationToken token)
            => Put($"api/ap/alerts/{id}", new AlertAction(actionType), token);

        /// <summary>
        /// Has no body and no result to read, so it calls DeleteAsync directly instead of using
        /// Put.
        /// </summary>
        public async Task<bool> DeleteAlert(int id, CancellationToken token)
        {
            using (var response = await Client.DeleteAsync($"api/ap/alerts/{id}", token))
            {
                return response.IsSuccessStatusCode;
            }
        }

        public Task<List<AffectedFile>> GetAffectedFiles(int id, CancellationToken token) => Get<List<AffectedFile>>($"api/ap/alerts/{id}/files", token);

        /// <summary>
        /// The status is a value, so a non-success answer throws instead of giving null.
        /// </summary>
        public async Task<RestoreOperationStatus> GetRestoreStatus(int id, CancellationToken token)
        {
            using (var response = await Client.GetAsync($"api/ap/alerts/{id}/restore", token))
            {
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<RestoreOperationStatusObject>(json).Status;
            }
        }

        public Task<List<ProcessImage>> GetProcessImages(ProcessImageListType type, CancellationToken token) => Get<List<ProcessImage>>(ListPath(type), token);

        /// <summary>
        /// One PUT carries both additions and removals; the unused side is sent as an empty list,
        /// never null.
        /// </summary>
        public Task<bool> AddProcessImages(List<string> paths, ProcessImageListType type, CancellationToken token)
            => Put(ListPath(type), new ProcessImagesPutStruct { Additions = ToPut(paths), Removals = new List<ProcessImageToPut>() }, token);

        public Task<bool> RemoveProcessImages(List<string> paths, ProcessImageListType type, CancellationToken token)
            => Put(ListPath(type), new ProcessImagesPutStruct { Additions = new List<ProcessImageToPut>(), Removals = ToPut(paths) }, token);

        /// <summary>
        /// A service that does not answer gives false; only a cancelled token throws.
        /// </summary>
        public async Task<bool> GetHeartbeat(CancellationToken token)
        {
            // Only HttpRequestException is caught, so a refused connection or an unreachable
            // service becomes false.
            try
            {
                using (var response = await Client.GetAsync("api/ap/heartbeat", token))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Debug($"Heartbeat failed: {ex.Message}");
                return false;
            }
        }
    }
}
