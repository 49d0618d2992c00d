/*
 * JSON body carrying one link, sent for signing and returned signed.
 */
using Newtonsoft.Json;

namespace AccountClient.REST
{
    internal class LinkUrl
    {
        [JsonProperty(PropertyName = "link")]
        public string Link;
    }
}
