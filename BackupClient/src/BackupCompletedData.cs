using System;

namespace BackupClient
{
    /// <summary>
    /// The last finished run: the date and file count of the last successful one, and the error
    /// of the last one when it failed (null otherwise).
    /// </summary>
    public class BackupCompletedData
    {
        public DateTime? LastSucceededDate { get; set; }
        public int TotalFilesCount { get; set; }
        public ErrorData LastError { get; set; }
    }
}
