/*
 * Base for alert payloads: the numeric id, and the type string that AlertJsonConverter uses to
 * choose a subclass.
 */
using Newtonsoft.Json;

namespace ActiveProtectionClient.REST
{
    public abstract class Alert
    {
        [JsonProperty(PropertyName = "uniqueId")]
        public int Id;
        [JsonProperty(PropertyName = "type")]
        public string Type;
    }
}
