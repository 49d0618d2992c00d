/*
 * Request body listing process image paths to add and to remove, with each path wrapped in its own
 * object under a "path" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ActiveProtectionClient.REST
{
    class ProcessImagesPutStruct
    {
        [JsonProperty(PropertyName = "additions")]
        public List<ProcessImageToPut> Additions;

        [JsonProperty(PropertyName = "removals")]
        public List<ProcessImageToPut> Removals;
    }

    class ProcessImageToPut
    {
        [JsonProperty(PropertyName = "path")]
        public string Path;
    }
}
