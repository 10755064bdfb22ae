/*
 * Checks that CompressionService round-trips a DTO and that its bytes are raw deflate of exactly
 * the JSON that Serialize gives.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using Xunit;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    public class CompressionServiceTests
    {
        [Fact]
        public async Task Compression_round_trips_a_request_member_as_raw_deflate()
        {
            // The non-ASCII characters in the password check that the text survives encoding; the
            // reader below decodes it as UTF-8.
            var connection = new ConnectionInfoDTO { ConnectionName = "PP9", Username = "admin", Password = "pässwörd" };

            var compressed = await CompressionService.CompressAsync(connection);
            var result = await CompressionService.DecompressAsync<ConnectionInfoDTO>(compressed);

            // Clients inflate the bytes as raw deflate (no zlib or gzip header) into the JSON of the value.
            using (var inflated = new StreamReader(new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress), Encoding.UTF8))
            {
                // An exact match shows the compressed bytes are the UTF-8 text of Serialize's
                // output, with nothing added.
                Assert.Equal(CompressionService.Serialize(connection), inflated.ReadToEnd());
            }
            Assert.Equal(connection.ConnectionName, result.ConnectionName);
            Assert.Equal(connection.Username, result.Username);
            Assert.Equal(connection.Password, result.Password);
        }
    }
}
