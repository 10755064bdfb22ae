/*
 * JSON helpers for HttpClient: responses are read as text and deserialized with Newtonsoft, and
 * DateTime values are kept without any time zone conversion.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public static class Extensions
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };

        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var json = await content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json, SerializerSettings);
        }

        public static HttpClient AcceptJson(this HttpClient client)
        {
            // Clearing removes every default header, Authorization included, so this has to run
            // before SetAuthorization, which is the order the WebApiClient constructor uses.
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
