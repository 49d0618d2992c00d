using System.Collections.Generic;
using BackupClient.ViewModel;
using Newtonsoft.Json;

namespace BackupClient.REST
{
    /// <summary>
    /// The answer of GET api/apf/backup. Enums are sent by member name; the members of the nested
    /// objects match their JSON names without regard to case (path, type, size; progressPercent,
    /// progressStage; lastSucceededDate, totalFilesCount, lastError with category and message).
    /// </summary>
    public class BackupData
    {
        [JsonProperty(PropertyName = "state")]
        public BackupState State;

        [JsonProperty(PropertyName = "sources")]
        public List<BackupSelection> Sources;

        /// <summary>
        /// The running backup's progress; its stage is NotDefined when no run is going on.
        /// </summary>
        [JsonProperty(PropertyName = "progress")]
        public BackupProgressData Progress;

        [JsonProperty(PropertyName = "lastBackup")]
        public BackupCompletedData LastBackup;

        /// <summary>
        /// Bytes of the sources by kind of file.
        /// </summary>
        [JsonProperty(PropertyName = "sizes")]
        public Dictionary<MemoryDataType, ulong> Sizes;

        [JsonProperty(PropertyName = "totalSize")]
        public ulong TotalSize;
    }
}
