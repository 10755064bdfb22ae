/*
 * Decides whether a token presented to the real-time endpoint is valid. Empty tokens fail, and
 * security tokens are checked by the security-token service. Any other token goes through
 * IdentityServer4 introspection against the "authorizationserverlivedata" API resource.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.RealTimeData.Incoming.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData
{
    public class TokenValidationService : ITokenValidationService, VALNOTEC.BELROTIX.RealTimeData.Incoming.Services.ITokenValidationService
    {
        private readonly IServiceProvider provider;

        public TokenValidationService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<bool> Validate(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            ISecurityTokenValidationService securityTokenValidationService = provider.GetRequiredService<ISecurityTokenValidationService>();
            if (securityTokenValidationService.IsSecurityToken(token))
            {
                return securityTokenValidationService.ValidateToken(token);
            }

            // Introspection reads the token from a form-style collection under the name "token".
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("token", token);

            var resourceStore = provider.GetRequiredService<IdentityServer4.Stores.IResourceStore>();
            var apiResource = await resourceStore.FindApiResourceAsync("authorizationserverlivedata");
            // If that API resource is not defined, every token that is not a security token is
            // rejected.
            if (apiResource == null)
            {
                return false;
            }
            // The validator is resolved in a new scope that is disposed after the call, so any
            // scoped services it pulls in do not live on the root provider.
            using (var scope = provider.GetRequiredService<IServiceScopeFactory>().CreateScope())
            {
                var validator = scope.ServiceProvider.GetRequiredService<IdentityServer4.Validation.IIntrospectionRequestValidator>();
                var result = await validator.ValidateAsync(parameters, apiResource);
                // A token counts as valid only when validation reports no error and the token is
                // active.
                return !result.IsError && result.IsActive;
            }
        }
    }
}
