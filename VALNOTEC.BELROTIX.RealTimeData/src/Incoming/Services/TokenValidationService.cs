using IdentityModel.Client;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming.Services
{
    /// <summary>
    /// Checks a token by calling the authority's introspection endpoint.
    /// </summary>
    public class TokenValidationService : ITokenValidationService
    {
        private static readonly HttpClient sharedClient = new HttpClient();
        private readonly HttpClient client;
        private readonly TokenValidationOptions options;

        public TokenValidationService(IOptions<TokenValidationOptions> optionsAccessor)
        {
            var options = optionsAccessor?.Value;
            if (options == null)
            {
                throw new ArgumentNullException(nameof(optionsAccessor));
            }

            this.options = options;
            // One HttpClient is shared by every instance and reused for every call.
            this.client = sharedClient;
        }

        public async Task<bool> Validate(string token)
        {
            if(string.IsNullOrEmpty(token))
            {
                return false;
            }


            // Discovery runs on every validation, so each check costs two HTTP round trips.
            var doc = await GetDiscoveryDocument();

            var response = await this.client.IntrospectTokenAsync(new TokenIntrospectionRequest
            {
                Address = doc.IntrospectionEndpoint,
                ClientId = options.ApiName,
                ClientSecret = options.ApiSecret,
                Token = token
            });

            // Both a transport or protocol error and an inactive token count as invalid.
            return !response.IsError && response.IsActive;
        }

        private async Task<DiscoveryDocumentResponse> GetDiscoveryDocument()
        {
            return await this.client.GetDiscoveryDocumentAsync(options.Authority);
        }
    }
}
