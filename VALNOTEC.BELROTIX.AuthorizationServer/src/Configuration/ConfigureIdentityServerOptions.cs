/*
 * Sets IdentityServer's issuer URI and public origin to the configured Host for named option
 * instances; the unnamed Configure overload leaves options untouched.
 */
using IdentityServer4.Configuration;
using Microsoft.Extensions.Options;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    internal class ConfigureIdentityServerOptions : IConfigureNamedOptions<IdentityServerOptions>
    {
        private readonly AuthorizationServerOptions authOptions;

        public ConfigureIdentityServerOptions(AuthorizationServerOptions authOptions)
        {
            this.authOptions = authOptions;
        }

        public void Configure(IdentityServerOptions options)
        {
        }

        public void Configure(string name, IdentityServerOptions options)
        {
            // Both become null when Host is null, as when scheme or domain is unset.
            options.IssuerUri = options.PublicOrigin = authOptions.Host;
        }
    }
}
