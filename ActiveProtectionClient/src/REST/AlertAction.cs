/*
 * Request body naming one action to take on an alert; the action enum is written as its name
 * string, not as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ActiveProtectionClient.REST
{
    class AlertAction
    {
        public AlertAction(AlertActionType type)
        {
            Type = type;
        }

        [JsonProperty(PropertyName = "action"),
        JsonConverter(typeof(StringEnumConverter))]
        public AlertActionType Type;
    }
}
