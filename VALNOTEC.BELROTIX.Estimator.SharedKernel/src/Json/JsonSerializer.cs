using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Newtonsoft.Json;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Json
{
    public sealed class JsonSerializer
    {
        /// <summary>
        /// Reconstruct a json string represenation for the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">Value string represenation for the type</param>
        /// <param name="converters">Aditional converters for the deserializer</param>
        /// <returns></returns>
        public T Deserialize<T>(string value, params JsonConverter[] converters) where T : class
        {
            var setting = new JsonSerializerSettings();
            setting.Converters.Add(new ZoneTimestampConverter());
            setting.DateTimeZoneHandling = DateTimeZoneHandling.Unspecified;
            setting.DateFormatString = "yyyy-MM-dd";
            foreach (var converter in converters)
            {
                setting.Converters.Add(converter);
            }
            return JsonConvert.DeserializeObject<T>(value, setting);
        }
        /// <summary>
        /// Build a json string represenation for the given value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">Type instance to be serialized</param>
        /// <param name="converters">Aditional converters for the serializer</param>
        /// <returns></returns>
        public string Serialize<T>(T value, params JsonConverter[] converters) where T : class
        {
            var setting = new JsonSerializerSettings();
            setting.Converters.Add(new ZoneTimestampConverter());
            setting.DateTimeZoneHandling = DateTimeZoneHandling.Unspecified;
            setting.DateFormatString = "yyyy-MM-dd";
            foreach (var converter in converters)
            {
                setting.Converters.Add(converter);
            }
            return JsonConvert.SerializeObject(value, setting);
        }
    }
}
