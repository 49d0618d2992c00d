/*
 * Declares the JSON shapes read from and sent to the protection service's REST API, plus the enums
 * those payloads and the client use. Newtonsoft.Json maps each field through JsonProperty to a
 * camelCase wire key, so a C# name can differ from its key, as with AlertIds and "historyBlocked".
 * Renaming a field leaves the payload unchanged; only the PropertyName string decides the key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace ActiveProtectionClient.REST
{
    public class RestoreOperationStatusObject
    {
        /// <summary>
        /// StringEnumConverter reads and writes the status as its member name, such as
        /// "InProgress", rather than its number 1.
        /// </summary>
        [JsonProperty(PropertyName = "status"), JsonConverter(typeof(StringEnumConverter))]
        public RestoreOperationStatus Status;
    }

    public class Settings
    {
        [JsonProperty(PropertyName = "autoFileRestore")]
        public bool AutoFileRestoreEnabled;

        [JsonProperty(PropertyName = "fileProtectionEnabled")]
        public bool FileProtectionEnabled;

        [JsonProperty(PropertyName = "selfDefenseEnabled")]
        public bool SelfDefenseEnabled;

        [JsonProperty(PropertyName = "sessionEnabled")]
        public bool SessionEnabled;

        /// <summary>
        /// The wire key is "backupAccessTrustTimeout", not the field name.
        /// </summary>
        [JsonProperty(PropertyName = "backupAccessTrustTimeout")]
        public int BackupAccessTimeout;
    }

    /// <summary>
    /// Holds only sessionEnabled, so a serialized instance sends that single key and no other
    /// setting.
    /// </summary>
    public class SettingsForTurnOnOff
    {
        [JsonProperty(PropertyName = "sessionEnabled")]
        public bool SessionEnabled;
    }

    public struct StatisticsData
    {
        [JsonProperty(PropertyName = "watchedProcesses")]
        public int WatchedProcesses { get; set; }

        [JsonProperty(PropertyName = "totalProcesses")]
        public int TotalProcesses { get; set; }

        /// <summary>
        /// The "historyBlocked" array is read into AlertIds.
        /// </summary>
        [JsonProperty(PropertyName = "historyBlocked")]
        public List<int> AlertIds { get; set; }
    }

    /// <summary>
    /// With no converter attribute, members take the values 0 to 4 in declared order, so reordering
    /// them changes any number-based encoding.
    /// </summary>
    public enum AlertActionType
    {
        AllowOnce,
        AllowAndWhiteList,
        TerminateOnce,
        TerminateAndBlackList,
        RestoreFiles
    }

    public struct ProcessImage
    {
        [JsonProperty(PropertyName = "pids")]
        public List<uint> ProcessIds;

        [JsonProperty(PropertyName = "iterant")]
        public bool Iterant;

        [JsonProperty(PropertyName = "path")]
        public string Path;

        [JsonProperty(PropertyName = "hash")]
        public string Hash;

        [JsonProperty(PropertyName = "name")]
        public string Name;

        [JsonProperty(PropertyName = "vendor")]
        public string Vendor;

        [JsonProperty(PropertyName = "iconUrls")]
        public IconUrl IconUrls;

        /// <summary>
        /// The wire key "suspended" fills IsSuspended.
        /// </summary>
        [JsonProperty(PropertyName = "suspended")]
        public bool IsSuspended;

        [JsonProperty(PropertyName = "isCritical")]
        public bool IsCritical;

        [JsonProperty(PropertyName = "isInjection")]
        public bool IsInjection;

        [JsonProperty(PropertyName = "canBeBlackListed")]
        public bool CanBeBlackListed;
    }

    public enum ProcessImageListType
    {
        White,
        Black,
        Watched,
    }
    
    public enum RestoreOperationStatus
    {
        NotStarted,
        InProgress,
        Finished
    }

    /// <summary>
    /// Unlike RestoreOperationStatus, this splits the end of a restore into Succeeded and Failed.
    /// </summary>
    public enum RestoreStatus
    {
        NotStarted,
        InProgress,
        Succeeded,
        Failed
    }

    public enum SelfDefenseAlertType
    {
        RegistryAccess,
        FileAccess,
        BackupAccess,
        InjectIntoProcess,
        MbrProtection
    }
}
