/*
 * Maps one affected file entry from the REST JSON: its path, and its restore status read as an
 * enum name string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ActiveProtectionClient.REST
{
    public class AffectedFile
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }
        [JsonProperty(PropertyName = "restoreStatus"), JsonConverter(typeof(StringEnumConverter))]
        public RestoreStatus Status { get; set; }
    }
}
