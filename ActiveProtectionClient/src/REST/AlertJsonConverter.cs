/*
 * Reads polymorphic alert JSON for Alert and any type derived from it. It loads the whole object,
 * reads its "type" value and converts the object into ProcessAlert, SelfDefense or
 * MbrProtectionAlert. Any other type value raises ApplicationException instead of returning null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ActiveProtectionClient.REST
{
	public class AlertJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
			return typeof(Alert).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var type = jObject["type"].Value<string>();
            switch (type)
            {
                case "suspiciousProcess":
                    // ToObject without arguments uses its own default serializer rather than the
                    // one passed in, so that serializer's settings do not apply.
                    return jObject.ToObject<ProcessAlert>();
                case "selfDefense":
                    return jObject.ToObject<SelfDefense>();
                case "mbrProtection":
                    return jObject.ToObject<MbrProtectionAlert>();

                default:
                    throw new ApplicationException("Unknown alert type");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
