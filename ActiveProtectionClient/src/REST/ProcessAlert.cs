/*
 * Alert subclass built by AlertJsonConverter for type "suspiciousProcess". AlertViewModel wraps
 * one, exposes its fields and uses its Id and Path in calls to the service.
 */
using Newtonsoft.Json;

namespace ActiveProtectionClient.REST
{
    public class ProcessAlert : Alert
    {
        [JsonProperty(PropertyName = "pid")]
        public uint ProcessId;
        /// <summary>
        /// Together with IsInjection, this sets AlertViewModel's initial RememberChoice, which is
        /// true only when Iterant is true and IsInjection is false.
        /// </summary>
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

        [JsonProperty(PropertyName = "suspended")]
        public bool IsSuspended;

        [JsonProperty(PropertyName = "isCritical")]
        public bool IsCritical;

        [JsonProperty(PropertyName = "isInjection")]
        public bool IsInjection;

        [JsonProperty(PropertyName = "isInterpreter")]
        public bool IsInterpreter;

        [JsonProperty(PropertyName = "canBeBlackListed")]
        public bool CanBeBlackListed;
    }
}
