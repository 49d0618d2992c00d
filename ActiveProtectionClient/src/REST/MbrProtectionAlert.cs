/*
 * Alert subclass built by AlertJsonConverter for type "mbrProtection". It carries the source path,
 * vendor, script, icon URLs and the critical, interpreter and injection flags from the JSON.
 */
using Newtonsoft.Json;

namespace ActiveProtectionClient.REST
{
    internal class MbrProtectionAlert : Alert
    {
        [JsonProperty(PropertyName = "path")]
        public string Path;

        [JsonProperty(PropertyName = "vendor")]
        public string Vendor;

        [JsonProperty(PropertyName = "script")]
        public string Script;

        [JsonProperty(PropertyName = "iconUrls")]
        public IconUrl IconUrls;

        [JsonProperty(PropertyName = "isCritical")]
        public bool IsCritical;

        [JsonProperty(PropertyName = "isInterpreter")]
        public bool IsInterpreter;

        [JsonProperty(PropertyName = "isInjection")]
        public bool IsInjection;
    }
}
