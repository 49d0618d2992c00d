/*
 * Declares asynchronous backup operations that set the source paths, run, stop and fetch
 * BackupData; every call takes a CancellationToken.
 */
using BackupClient.REST;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BackupClient.Service
{
    public interface IBackupService
    {
        Task<bool> SetBackup(List<string> sources, CancellationToken token);
        Task<bool> RunBackup(CancellationToken token);
        Task<bool> StopBackup(CancellationToken token);
        Task<BackupData> GetBackup(CancellationToken token);
    }
}
