/*
 * Converts between base64 text and BSON. Deserialize decodes the base64 into a byte stream and
 * reads a T from it with Json.NET, while Serialize writes a JSON container as BSON into memory and
 * returns those bytes as base64.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Bson
{
    public sealed class BsonSerializer
    {
        public T? Deserialize<T>(string input) where T: class
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(input)))
            using (var reader = new BsonDataReader(stream))
            {
                var jsonSerializer = new JsonSerializer();
                // BSON has no root array marker, so the reader must be told to read the root as an
                // array whenever T resolves to an array contract or is a JArray.
                reader.ReadRootValueAsArray = jsonSerializer.ContractResolver.ResolveContract(typeof(T)) is JsonArrayContract
                    || typeof(JArray).IsAssignableFrom(typeof(T));
                return jsonSerializer.Deserialize<T>(reader);
            }
        }

        public string Serialize<T>(T source) where T: JContainer
        {
            using (var stream = new MemoryStream())
            using (var writer = new BsonDataWriter(stream))
            {
                source.WriteTo(writer);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
