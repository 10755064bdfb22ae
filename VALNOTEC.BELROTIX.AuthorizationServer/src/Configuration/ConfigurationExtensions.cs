/*
 * Startup wiring for the authorization server: forwarded client IP headers, IdentityServer with
 * its stores and token service, the token-signing credential, and IIS options. AddIdentityServer
 * binds the Options section, registers in-memory resources and clients, and sets the
 * authentication cookie lifetime from one client's access-token lifetime. The signing credential
 * comes from the Certificate section. The machine certificate store is used when both StoreName
 * and ThumbPrint are set, a file when only FilePath is set, and a developer key otherwise.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using IdentityServer4.Configuration;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Aplica o patch para retornar o ip real do cliente
        /// </summary>
        /// <param name="app"></param>
        public static void ConfigureForwardedHeaders(this IApplicationBuilder app)
        {
            // Only X-Forwarded-For is applied, so the connection's remote IP is replaced by the
            // forwarded address while scheme and host stay as received.
            var forwardedHeadersOptions = new ForwardedHeadersOptions
            {
                ForwardedHeaders = ForwardedHeaders.XForwardedFor
            };

            app.UseForwardedHeaders(forwardedHeadersOptions);
        }

        public static void AddIdentityServer(this IServiceCollection services, IConfiguration configuration)
        {
            // Clients are loaded once, so the same list feeds both the cookie lifetime and
            // AddInMemoryClients.
            var clients = Config.GetClients(configuration);

            services.Configure<AuthorizationServerOptions>(configuration.GetSection("Options"));
            // Registers the bound options value itself as a singleton, so classes can depend on
            // AuthorizationServerOptions directly instead of IOptions.
            services.AddSingleton(resolver => resolver.GetRequiredService<IOptions<AuthorizationServerOptions>>().Value);

            services.AddSingleton<IConfigureOptions<IdentityServerOptions>, ConfigureIdentityServerOptions>();

            services
                .AddIdentityServer((options) =>
                {
                    // The cookie lifetime follows the AccessTokenLifetime, in seconds, of the
                    // client with this name. For example, 3600 gives a one-hour cookie.
                    var client = clients.FirstOrDefault(c => c.ClientName == "EstimatorFLEX");
                    options.Authentication.CookieLifetime = TimeSpan.FromSeconds(client.AccessTokenLifetime);
                })
                .AddProfileService<ProfileService>()
                .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>()
                .AddInMemoryIdentityResources(Config.GetIdentityResources())
                .AddInMemoryApiResources(Config.GetApiResources(configuration))
                .AddInMemoryClients(clients)
                .AddSigningCredential(configuration);

            // These are registered after AddIdentityServer, and the container resolves the last
            // registration of a service. These implementations therefore replace the ones
            // IdentityServer added.
            services.AddTransient<IPersistedGrantStore, PersistedGrantStore>();
            services.AddTransient<IReferenceTokenStore, ReferenceTokenStore>();
            services.AddTransient<IdentityServer4.Services.ITokenService, TokenService>();
        }

        private static IIdentityServerBuilder AddSigningCredential(this IIdentityServerBuilder builder, IConfiguration configuration)
        {
            // GetSigninCertificateType returns only the three handled types, so the final return
            // of the unchanged builder is not reached from here.
            var type = GetSigninCertificateType(configuration);

            switch (type)
            {
                case SigninCertificateType.Store:
                    {
                        return AddSigningCertificateFromStore(builder, configuration);
                    }
                case SigninCertificateType.File:
                    {
                        return AddSigningCredentialsFromFile(builder, configuration);
                    }
                case SigninCertificateType.TempKey:
                    return builder.AddDeveloperSigningCredential();
            }

            return builder;
        }

        private static SigninCertificateType GetSigninCertificateType(this IConfiguration configuration)
        {
            var certificateConfigurationSection = configuration.GetSection("Certificate");

            var storeName = certificateConfigurationSection["StoreName"];
            var thumbPrint = certificateConfigurationSection["ThumbPrint"];
            // The store wins when both store values are set. A store name alone, or a thumbprint
            // alone, falls through to the file check. Example: StoreName and FilePath set without
            // a ThumbPrint selects File.
            if (StringUtils.HasValue(storeName) && StringUtils.HasValue(thumbPrint))
            {
                return SigninCertificateType.Store;
            }

            var path = certificateConfigurationSection["FilePath"];
            if (StringUtils.HasValue(path))
            {
                return SigninCertificateType.File;
            }

            // With no certificate settings at all, a temporary developer signing key is used.
            return SigninCertificateType.TempKey;
        }

        private static IIdentityServerBuilder AddSigningCredentialsFromFile(this IIdentityServerBuilder builder, IConfiguration configuration)
        {
            var certificateConfigurationSection = configuration.GetSection("Certificate");

            var path = certificateConfigurationSection["FilePath"];
            if (StringUtils.HasValue(path))
            {
                var pwd = certificateConfigurationSection["FilePassword"];
                // The password overload is used only when FilePassword has a value.
                var cert = StringUtils.HasValue(pwd) ? new X509Certificate2(path, pwd) : new X509Certificate2(path);

                return builder.AddSigningCredential(cert, "RS256");
            }

            // AddSigningCredential routes here only after the same FilePath check, so this throw
            // is reached only by a direct call without a path.
            throw new Exception("No Signing Certificate configuration for file found.");
        }

        private static IIdentityServerBuilder AddSigningCertificateFromStore(this IIdentityServerBuilder builder, IConfiguration configuration)
        {
            var certificateConfigurationSection = configuration.GetSection("Certificate");

            var thumbPrint = certificateConfigurationSection["ThumbPrint"];

            var storeName = certificateConfigurationSection["StoreName"];
            if (!StringUtils.HasValue(storeName) || !StringUtils.HasValue(thumbPrint))
            {
                throw new Exception("No Signing Certificate configuration for store found.");
            }

            // Looks in the LocalMachine location, so the certificate must be installed for the
            // machine rather than for the current user.
            using (X509Store store = new X509Store(storeName, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                // With validOnly set to true, certificates that fail chain validation are dropped,
                // so an expired or untrusted certificate counts as not found.
                var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbPrint, true);
                if (certificates.Count == 0)
                {
                    throw new Exception("The specified certificate was not found in store.");
                }
                // If several certificates match the thumbprint, the first one is used.
                return builder.AddSigningCredential(certificates[0], "RS256");
            }
        }

        public static void ConfigureIIS(this IServiceCollection services)
        {
            // With AutomaticAuthentication off, IIS does not set the request user on its own. The
            // Windows scheme is offered under the display name from AccountOptions.
            services.Configure<IISOptions>(iis =>
            {
                iis.AuthenticationDisplayName = Account.AccountOptions.WindowsAuthenticationSchemeName;
                iis.AutomaticAuthentication = false;
            });
        }
    }
}
