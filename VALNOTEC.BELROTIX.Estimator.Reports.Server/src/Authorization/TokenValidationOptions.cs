/*
 * Validates bearer tokens by remote introspection. Options bound from configuration supply the
 * authority, the API name and the secret. Validate first fetches the authority's discovery
 * document to find the introspection endpoint, then sends the token to it, authenticated with the
 * API name and secret. Each validation makes both network calls, since nothing here caches the
 * discovery result.
 */
using System;
using System.Threading.Tasks;

using IdentityModel.Client;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Authorization
{
    public class TokenValidationOptions
    {
        public string Authority { get; set; }
        public string ApiName { get; set; }
        public string ApiSecret { get; set; }
    }
    public class TokenValidationService
    {
        /// <summary>
        /// One static client is shared by every instance, so the transient registration does not
        /// create a new HttpClient per request.
        /// </summary>
        private static readonly HttpClient sharedClient = new HttpClient();
        private readonly HttpClient client;
        private readonly TokenValidationOptions options;

        public TokenValidationService(IOptions<TokenValidationOptions> optionsAccessor)
        {
            options = optionsAccessor?.Value ?? throw new ArgumentNullException(nameof(optionsAccessor));
            
            client = sharedClient;
        }

        public async Task<bool> Validate(string token)
        {
            // An empty token, like a missing authority below, short-circuits to false without any
            // network call.
            if (string.IsNullOrEmpty(token))
                return false;

            var discovery = await GetDiscoveryDocument();
            if (discovery == null)
                return false;

            var response = await client.IntrospectTokenAsync(new TokenIntrospectionRequest
            {
                Address = discovery.IntrospectionEndpoint,
                ClientId = options.ApiName,
                ClientSecret = options.ApiSecret,
                Token = token
            });

            // A token counts as valid only when the introspection call reported no error and the
            // server marked the token active.
            return !response.IsError && response.IsActive;
        }
        private async Task<DiscoveryDocumentResponse> GetDiscoveryDocument()
        {
            if (StringUtils.IsPresent(options.Authority))
            {
                return await client.GetDiscoveryDocumentAsync(options.Authority);
            }

            return null;
        }
    }
}
