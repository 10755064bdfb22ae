/*
 * Turns objects into JSON text and back with one shared Newtonsoft setting, and packs that JSON as
 * UTF-8 into raw Deflate bytes. CompressAsync serializes then compresses, and DecompressAsync
 * undoes the same steps in reverse order, so data must be packed and unpacked through this same
 * pair.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public static class CompressionService
    {
        /// <summary>
        /// Serialize and Deserialize both use this, so DateTime values in both directions follow
        /// DateTimeZoneHandling.Unspecified rather than being converted to local time or UTC.
        /// </summary>
        private readonly static JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

        public async static Task<byte[]> CompressAsync<T>(T data)
        {
            var jsonData = Serialize(data);
            return await CompressCoreAsync(Encoding.UTF8.GetBytes(jsonData));
        }

        public static string Serialize<T>(T objectToSerialize)
        {
            return JsonConvert.SerializeObject(objectToSerialize, SerializerSettings);
        }

        public static string SerializeForUri<T>(T objectToSerialize)
        {
            var jsonData = Serialize(objectToSerialize);
            // Percent-encodes the JSON so it can sit in a URI; for example {"a":1} becomes
            // %7B%22a%22%3A1%7D.
            return Uri.EscapeDataString(jsonData);
        }

        public async static Task<T> DecompressAsync<T>(byte[] data)
        {
            var decompressedBytes = await DecompressCoreAsync(data);
            var jsonData = Encoding.UTF8.GetString(decompressedBytes);
            return Deserialize<T>(jsonData);
        }

        public static T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, SerializerSettings);
        }

        private async static Task<byte[]> DecompressCoreAsync(byte[] data)
        {
            using (MemoryStream unzippedData = new MemoryStream())
            {
                using (MemoryStream archive = new MemoryStream(data))
                {
                    using (DeflateStream zip = new DeflateStream(archive, CompressionMode.Decompress))
                    {
                        await zip.CopyToAsync(unzippedData);
                    }
                }
                return unzippedData.ToArray();
            }
        }

        private async static Task<byte[]> CompressCoreAsync(byte[] raw)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // leaveOpen is true so the memory stream stays usable after the Deflate stream is
                // disposed. That disposal writes the final compressed block, which is why ToArray
                // is read only after the inner using closes.
                using (DeflateStream zip = new DeflateStream(memory, CompressionMode.Compress, true))
                {
                    await zip.WriteAsync(raw, 0, raw.Length);
                }
                return memory.ToArray();
            }
        }

    }
}
