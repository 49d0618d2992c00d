using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using ActiveProtectionClient.REST;
using Path = System.IO.Path;

namespace ActiveProtectionClient.Service
{
    /// <summary>
    /// Every call takes a CancellationToken so a pending request can be dropped when the view
    /// closes or a newer poll starts.
    /// </summary>
    public interface IActiveProtectionService
    {
        /// <summary>
        /// Get current settings object
        /// </summary>
        /// <returns></returns>
        Task<Settings> GetSettings(CancellationToken token);

        /// <summary>
        /// Turn on/off service
        /// </summary>
        /// <param name="enabled"></param>
        /// <returns></returns>
        Task<bool> SetEnabled(bool enabled, CancellationToken token);

        /// <summary>
        /// Return recent alerts
        /// </summary>
        /// <returns></returns>
        Task<List<Alert>> GetAlerts(CancellationToken token);

        /// <summary>
        /// Return recent statistics entries
        /// </summary>
        /// <returns></returns>
        Task<List<StatisticsData>> GetGraphs(int count, CancellationToken token);

        /// <summary>
        /// Resolve alert by id.
        /// </summary>
        /// <param name="id">alert's unique id</param>
        /// <param name="actionType">Action</param>
        /// <returns></returns>
        Task<bool> ResolveAlert(int id, AlertActionType actionType, CancellationToken token);

        /// <summary>
        /// Delete alert by id.
        /// </summary>
        /// <param name="id">1-max</param>
        /// <returns></returns>
        Task<bool> DeleteAlert(int id, CancellationToken token);

        /// <summary>
        /// Query affected files by alert id.
        /// </summary>
        /// <param name="id">alert id</param>
        /// <returns></returns>
        Task<List<AffectedFile>> GetAffectedFiles(int id, CancellationToken token);

        /// <summary>
        /// Reports the progress of restoring files for the alert with this id.
        /// </summary>
        Task<RestoreOperationStatus> GetRestoreStatus(int id, CancellationToken token);

        /// <summary>
        /// Query process images list.
        /// </summary>
        /// <param name="type">list type</param>
        /// <returns></returns>
        Task<List<ProcessImage>> GetProcessImages(ProcessImageListType type, CancellationToken token);

        /// <summary>
        /// Add new processes images to white or black list.
        /// </summary>
        /// <param name="paths">paths to newly added process images.</param>
        /// <param name="type">destination the list.</param>
        /// <returns></returns>
        Task<bool> AddProcessImages(List<string> paths, ProcessImageListType type, CancellationToken token);

        /// <summary>
        /// Remove process images from white or black list.
        /// </summary>
        /// <param name="paths">paths to process images to remove.</param>
        /// <param name="type">source list.</param>
        /// <returns></returns>
        Task<bool> RemoveProcessImages(List<string> paths, ProcessImageListType type, CancellationToken token);

        /// <summary>
        /// A liveness check; the returned bool is what the caller has to tell whether the service
        /// answers.
        /// </summary>
        Task<bool> GetHeartbeat(CancellationToken token);
    }
}
