/*
 * Holds one campaign as read from the service's JSON. Each property is filled from the JSON key
 * named in its attribute, so "link" fills Url and "button" fills ButtonText.
 */
using System;
using Newtonsoft.Json;

namespace IpnClient.REST
{
    class IpnCompaign
    {
        [JsonProperty(PropertyName = "id")]
        public UInt64 Id { get; set; }
        [JsonProperty(PropertyName = "link")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
        [JsonProperty(PropertyName = "button")]
        public string ButtonText { get; set; }
        /// <summary>
        /// Arrives as a raw number; the view model maps it to IpnIcon, where 0 and 1 both become
        /// Logo.
        /// </summary>
        [JsonProperty(PropertyName = "icon")]
        public int Icon { get; set; }
    }
}
