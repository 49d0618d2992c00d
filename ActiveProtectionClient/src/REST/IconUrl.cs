/*
 * JSON object holding icon URLs for two sizes, under the "32x32" and "64x64" keys.
 */
using Newtonsoft.Json;

namespace ActiveProtectionClient.REST
{
    public class IconUrl
    {
        [JsonProperty(PropertyName = "32x32")]
        public string Size32;
        [JsonProperty(PropertyName = "64x64")]
        public string Size64;
    };
}
