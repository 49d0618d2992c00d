/*
 * Quota polling settings, serialized as JSON into the body of the quota start request.
 */
using Newtonsoft.Json;

namespace AccountClient.REST
{
    public class UpdateRules
    {
        [JsonProperty(PropertyName = "delay")]
        public string Delay;
        [JsonProperty(PropertyName = "timeout")]
        public string Timeout;
        [JsonProperty(PropertyName = "maxRetryCount")]
        public int MaxRetryCount;
    }
}
