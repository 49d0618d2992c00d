/*
 * Alert subclass built by AlertJsonConverter for type "selfDefense". The event type arrives as an
 * enum name string, alongside the process name, affected path and process icon URLs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ActiveProtectionClient.REST
{
    public class SelfDefense : Alert
    {
        [JsonProperty(PropertyName = "eventType"),
        JsonConverter(typeof(StringEnumConverter))]
        public SelfDefenseAlertType EventType;

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName;

        [JsonProperty(PropertyName = "affectedPath")]
        public string AffectedPath;

        [JsonProperty(PropertyName = "processIconUrls")]
        public IconUrl ProcessIconUrls;
    }
}
