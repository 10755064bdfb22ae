/*
 * Converts ZoneTimestamp to and from JSON with NodaTime's Tzdb-aware settings. On write, the zoned
 * value is first serialized to its own JSON text, and that text is emitted as a string token. On
 * read, a string token, or an object's "Timestamp" property, goes back through the same NodaTime
 * settings.
 */
using System.Globalization;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Json
{
    public sealed class ZoneTimestampConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ZoneTimestamp);
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            string subJson;
            if (value is ZoneTimestamp zt)
            {
                var settings = new JsonSerializerSettings();
                settings.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
                // Without DateParseHandling.None, Json.NET could parse the text as a DateTime
                // before NodaTime's converter sees it.
                settings.DateParseHandling = DateParseHandling.None;
                // The result is NodaTime's JSON for the value, including its quotes, so the
                // written string holds a nested JSON string.
                subJson = JsonConvert.SerializeObject(zt.Value, settings);
            }
            else
                throw new JsonSerializationException("Invalid ZoneTimestamp value");

            writer.WriteValue(subJson);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A null token gives a null ZoneTimestamp instead of an error.
            if (reader.TokenType == JsonToken.Null)
                return null;

            // The string is the nested JSON written by WriteJson, so it is deserialized again
            // instead of parsed directly.
            if (reader.TokenType == JsonToken.String)
                return GetTimestamp((string)reader.Value);

            if (reader.TokenType == JsonToken.StartObject)
            {
                var jObject = JObject.Load(reader);
                return GetTimestamp(jObject["Timestamp"].ToString());
            }

            throw new JsonSerializationException(string.Format(CultureInfo.InvariantCulture,
                "Unexpected token or value when parsing version. Token: {0}, Value: {1}", reader.TokenType, reader.Value));
        }

        private ZoneTimestamp GetTimestamp(string value)
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
                settings.DateParseHandling = DateParseHandling.None;
                // Any parsing failure, such as an unknown zone id, is rethrown as
                // JsonSerializationException with the raw text.
                return new ZoneTimestamp(JsonConvert.DeserializeObject<ZonedDateTime>(value, settings));
            }
            catch
            {
                throw new JsonSerializationException(string.Format(CultureInfo.InvariantCulture, "Error parsing Timestamp string: {0}", value));
            }
        }
    }
}
