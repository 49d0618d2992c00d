/*
 * Reads and changes the local backup service's one backup over HTTP with JSON. A static
 * HttpClient, set up once by the static constructor from the ServiceUri setting, carries every
 * call. GetBackup reads the whole state. SetBackup, RunBackup and StopBackup go through the
 * private Put, which reports only whether the status code was a success.
 */
using BackupClient.Properties;
using BackupClient.REST;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utils;

namespace BackupClient.Service
{
    /// <summary>
    /// JSON client of the local backup service at Settings.ServiceUri, using Windows default
    /// credentials.
    /// </summary>
    public class BackupService : IBackupService
    {
        private static Logger Logger;
        static HttpClient Client;

        /// <summary>
        /// One HttpClient is shared by all instances; the base address is read once from settings.
        /// </summary>
        static BackupService()
        {
            Logger = NLog.LogManager.GetCurrentClassLogger();
            // The paths below begin with a slash, so they resolve from the host root: a base of
            // host/x/ with /api/apf/backup gives host/api/apf/backup, and any path part in
            // ServiceUri is dropped.
            var uri = new Uri(Settings.Default.ServiceUri);
            Client = new HttpClient(
                new LoggingHandler(new WebRequestHandler { UseDefaultCredentials = true, UnsafeAuthenticatedConnectionSharing = true },
                Logger, null));

            Client.BaseAddress = uri;

            Client.DefaultRequestHeaders.Connection.Clear();
            Client.DefaultRequestHeaders.Connection.Add("Keep-Alive");

            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<BackupData> GetBackup(CancellationToken token)
        {
            using (var response = await Client.GetAsync("/api/apf/backup", token))
            {
                // A non-success status gives null; BackupViewModel.SetBackupData shows null as
                // NotDefined.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var json = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<BackupData>(json);
            }
        }

        public Task<bool> SetBackup(List<string> sources, CancellationToken token)
        {
            // The body is a bare JSON array of the paths, such as ["a","b"], and it replaces the
            // whole source list.
            return Put("/api/apf/backup", JsonConvert.SerializeObject(sources), token);
        }

        public Task<bool> RunBackup(CancellationToken token)
        {
            // Sends an empty body, still labelled application/json.
            return Put("/api/apf/backup/run", string.Empty, token);
        }

        public Task<bool> StopBackup(CancellationToken token)
        {
            return Put("/api/apf/backup/stop", string.Empty, token);
        }

        private async Task<bool> Put(string path, string json, CancellationToken token)
        {
            // The content is disposed together with the response once the status has been read.
            using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (var response = await Client.PutAsync(path, content, token))
            {
                return response.IsSuccessStatusCode;
            }
        }
    }
}
