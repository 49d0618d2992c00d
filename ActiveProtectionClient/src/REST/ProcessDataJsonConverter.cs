/*
 * Reads JSON for StatisticsData or any type derived from it by loading the object and converting
 * it to StatisticsData itself, whatever derived type was requested.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ActiveProtectionClient.REST
{
	public class ProcessDataJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(StatisticsData).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JObject.Load(reader).ToObject<StatisticsData>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
