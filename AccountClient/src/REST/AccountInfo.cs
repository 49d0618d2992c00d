/*
 * Data shapes for the account status JSON returned by the local service: sign-in state, email,
 * usage against quota, the last success and failure times of a quota refresh, and a timestamp.
 * Both enum properties are read and written as their string names rather than numbers.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AccountClient.REST
{
    public class UpdatedTime
    {
        [JsonProperty(PropertyName = "lastSuccess")]
        public DateTime LastSuccess { get; set; }

        [JsonProperty(PropertyName = "lastFailure")]
        public DateTime LastFailure { get; set; }
    }

    public class AccountInfo
    {
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(PropertyName = "state")]
        public LoginState State { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "usage")]
        public ulong Usage { get; set; }

        [JsonProperty(PropertyName = "quota")]
        public ulong Quota { get; set; }

        [JsonProperty(PropertyName = "quotaUpdated")]
        public UpdatedTime QuotaUpdated { get; set; }

        /// <summary>
        /// Echoed back as the timestamp query value on the next long poll made by LoginService.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(PropertyName = "cloudType")]
        public CloudTypeType CloudType { get; set; }
    }
}
