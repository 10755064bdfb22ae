using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace VALNOTEC.BELROTIX.RealTimeData.Services
{
    /// <summary>
    /// Newtonsoft-based serializer with indented output and camelCase property names, for example
    /// Success becomes "success".
    /// </summary>
    public class DefaultSerializationService : ISerializationService
    {
        private JsonSerializer serializer;

        /// <summary>
        /// Creates the serializer on first use and reuses it after that.
        /// </summary>
        private JsonSerializer GetSerializer()
        {
            if (serializer == null)
            {
                serializer = new JsonSerializer();
                InitializeSerializer(serializer);
            }

            return serializer;
        }
        private void InitializeSerializer(JsonSerializer serializer)
        {
            serializer.Formatting = Formatting.Indented;
            serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
        }

        public string SerializeObject<T>(T source)
        {
            var builder = new StringBuilder(256);

            // Invariant culture keeps numbers and dates from depending on the server locale.
            var textWriter = new StringWriter(builder, CultureInfo.InvariantCulture);
            var serializer = GetSerializer();
            using (var writer = new JsonTextWriter(textWriter))
            {
                // JsonTextWriter does not pick up formatting from the serializer by itself, so it
                // is copied here.
                writer.Formatting = serializer.Formatting;

                serializer.Serialize(writer, source);
            }

            return textWriter.ToString();
        }

        public T DeserializeObject<T>(string source)
        {
            var serializer = GetSerializer();
            using (var texReader = new JsonTextReader(new StringReader(source)))
            {
                return serializer.Deserialize<T>(texReader);
            }
        }

        public object DeserializeObject(Type target, string source)
        {
            var serializer = GetSerializer();
            using (var texReader = new JsonTextReader(new StringReader(source)))
            {
                return serializer.Deserialize(texReader, target);
            }
        }
    }
}
