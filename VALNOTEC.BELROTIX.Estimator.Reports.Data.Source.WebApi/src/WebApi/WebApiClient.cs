/*
 * Sends authorized GET requests to the configured Web API and deserializes the JSON replies. The
 * constructor checks its dependencies and builds an HttpClient on the static handler, with the
 * configured base address and a JSON Accept header. Each Get then sets the bearer token, appends
 * the path parameter and a query string built by reflection from a request object, and maps
 * failures to report exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Reports;
using Microsoft.Extensions.Options;
using ReportException = VALNOTEC.BELROTIX.Reports.ReportException;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public class WebApiClient
    {
        // Every instance sends through one handler and its connections; it keeps no cookies, as the users differ.
        private static readonly HttpClientHandler sharedHandler = new HttpClientHandler { UseCookies = false };
        private readonly HttpClient client;
        private readonly IAccessTokenProvider tokenProvider;

        /// <summary>
        /// Throws ArgumentNullException for a null token provider, accessor or options value, and a
        /// plain Exception when no URL is set. new Uri also throws for a relative URL, so WebApiUrl
        /// has to be absolute.
        /// </summary>
        public WebApiClient(IAccessTokenProvider tokenProvider, IOptions<WebApiOptions> optionsAccessor)
        {
            this.tokenProvider = tokenProvider ?? throw new ArgumentNullException(nameof(tokenProvider));

            var options = optionsAccessor?.Value;
            if (options == null)
            {
                throw new ArgumentNullException(nameof(optionsAccessor));
            }

            if (!options.WebApiUrl.IsPresent())
            {
                throw new Exception("Wrong WebApi Configuration. No Url present.");
            }

            var baseAdress = new Uri(options.WebApiUrl);
            // Passing false keeps the shared handler open when this HttpClient is disposed.
            client = new HttpClient(sharedHandler, false){BaseAddress = baseAdress};
            client.AcceptJson();
        }

        public void SetAuthorization()
        {
            var token = tokenProvider.GetToken();
            // Sets the header on this instance's own HttpClient, not on the shared handler.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public Uri BaseAddress => client.BaseAddress;

        /// <summary>
        /// Flattens the request object to a query string and passes it to the string overload;
        /// calls made with a request typed as object, as WebApiDataLoader makes them, land here.
        /// </summary>
        public async Task<T> Get<T>(string uri, string parameter = null,object request = null)
        {
            return await Get<T>(uri, parameter,GetQueryString(request));

        }

        public async Task<T> Get<T>(string uri, string parameter = null,string request = null)
        {
            SetAuthorization();

            if (parameter.IsPresent())
            {
                // Plain concatenation with no separator added: getProposal/ followed by the id and
                // then ?IncludeTravelSettings=False. A path that starts with a slash resolves
                // against the host root of BaseAddress.
                uri = uri + parameter;
            }

            if (request.IsPresent())
            {
                uri = uri + request;
            }

            var response = await client.GetAsync(uri);
            if (!response.IsSuccessStatusCode)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized ||
                    response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizeException();
                }

                // The error body is read as a JSON string value and becomes the exception message.
                var error = await response.Content.ReadAsJsonAsync<string>();

                throw new ReportException(ReportErrorCode.FailLogin, ReportErrorSource.DataSource,
                    error);
            }
            
            return await response.Content.ReadAsJsonAsync<T>();
        }

        /// <summary>
        /// Builds ?Name=value&amp;... from the public readable properties in reflection order and
        /// skips null values. It returns an empty string for a null object, an object with no
        /// properties, or one whose values are all null. For example, IncludeEmpty true with both
        /// dates null gives ?IncludeEmpty=True.
        /// </summary>
        private string GetQueryString(object source)
        {
            if (source == null)
            {
                return string.Empty;
            }

            var properties = source.GetType().GetProperties();
            if (properties.Length == 0)
            {
                return string.Empty;
            }

            var result = string.Empty;
            foreach (var property in properties)
            {
                if (property.MemberType != MemberTypes.Property || !property.CanRead)
                {
                    continue;
                }

                var value = property.GetValue(source, null);
                if (value == null)
                {
                    continue;
                }

                if (result.IsPresent())
                {
                    result += "&";
                }

                // Values are URL-encoded and formatted with the invariant culture.
                result = result + property.Name + "=" +
                         Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
            }

            if (result.IsPresent())
            {
                result = "?" + result;
            }

            return result;
        }

    }
}
