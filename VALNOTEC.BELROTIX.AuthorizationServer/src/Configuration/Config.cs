/*
 * Builds IdentityServer4 in-memory resources and clients from configuration sections.
 * GetApiResources and GetClients each build their list on the first call and cache it in a static
 * field, so later calls return that same list and ignore the configuration passed in. GetClients
 * hands each client section to GetGrantTypes to turn grant names into IdentityServer grant
 * strings. Identity resources are fixed and rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IdentityServer4.Models;
using Microsoft.Extensions.Configuration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public static class Config
    {
        /// <summary>
        /// Cached after the first GetApiResources call; null until then.
        /// </summary>
        private static List<ApiResource> apiResources;

        private static List<Client> clients;

        // identity resources, such as openid, profile, and email.
        public static List<IdentityResource> GetIdentityResources() => new List<IdentityResource>
        {
            new IdentityResources.OpenId(),
            new IdentityResources.Profile(),
            new IdentityResources.Email()
        };

        /// <summary>
        /// https://identityserver4.readthedocs.io/en/latest/configuration/resources.html#refresource
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static List<ApiResource> GetApiResources(IConfiguration configuration)
        {
            if (apiResources == null)
            {
                // The null check only runs while nothing is cached; once the list exists, a null
                // configuration is accepted.
                if (configuration == null)
                {
                    throw new ArgumentNullException(nameof(configuration));
                }

                apiResources = new List<ApiResource>();

                var resources = configuration.GetSection("APIResources").GetChildren();
                foreach (var resource in resources)
                {
                    // Each child of APIResources supplies Name, DisplayName and a Claims list of
                    // user claim types; missing keys come through as null.
                    var apiResource = new ApiResource(
                        resource["Name"],
                        resource["DisplayName"],
                        resource.GetSection("Claims").GetChildren().Select(v => v.Value).ToList())
                        {
                            ApiSecrets = resource.GetSection("Secrets").GetChildren()
                                .Select(v => new Secret(v.Value.Sha256())).ToList()
                        };

                    apiResources.Add(apiResource);
                }
            }
            return apiResources;
        }

        /// <summary>
        /// Client configurations loaded from appsettings
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static List<Client> GetClients(IConfiguration configuration)
        {
            if (clients == null)
            {
                if (configuration == null)
                {
                    throw new ArgumentNullException(nameof(configuration));
                }

                clients = new List<Client>();

                var clientsConfig = configuration.GetSection("Clients").GetChildren();
                foreach (var client in clientsConfig)
                {
                    var client_current = new Client();
                    client_current.ClientId = client["Id"];
                    client_current.ClientName = client["Name"];
                    client_current.ClientSecrets = client.GetSection("Secrets").GetChildren().Select(v => new Secret(v.Value.Sha256())).ToList();
                    client_current.AllowedGrantTypes = GetGrantTypes(client);
                    // GetValue returns false when the key is absent, so consent and browser tokens
                    // are off unless set.
                    client_current.RequireConsent = client.GetValue<bool>("RequireConsent");
                    client_current.AllowAccessTokensViaBrowser = client.GetValue<bool>("AllowAccessTokensViaBrowser");
                    // The setting is read as minutes and stored as seconds: 60 becomes 3600; an
                    // absent value gives 0.
                    client_current.AccessTokenLifetime = client.GetValue<int>("AccessTokenLifetime") * 60;
                    // Scopes, redirect URLs, post-logout URLs and CORS origins are copied verbatim
                    // from string arrays; an absent section gives an empty list.
                    client_current.AllowedScopes = client.GetSection("AllowedScopes").GetChildren().Select(v => v.Value).ToList();
                    client_current.RedirectUris = client.GetSection("AllowedRedirectUrls").GetChildren().Select(v => v.Value).ToList();
                    client_current.PostLogoutRedirectUris = client.GetSection("AllowedPostLogoutRedirectUrls").GetChildren().Select(v => v.Value).ToList();
                    client_current.AllowedCorsOrigins = client.GetSection("AllowedCorsOrigins").GetChildren().Select(v => v.Value).ToList();
                    // Every client gets reference tokens, so access tokens are issued as handles
                    // that resource APIs must resolve at the server rather than self-contained
                    // JWTs.
                    client_current.AccessTokenType = AccessTokenType.Reference;

                    clients.Add(client_current);
                }
            }
            return clients;
        }

        /// <summary>
        /// Copies grants types from the client configs into a GrantTypes List instance
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private static ICollection<string> GetGrantTypes(IConfigurationSection client)
        {
            // Matching is exact and case-sensitive; unknown names such as "implicit" add nothing,
            // and a name listed twice adds its grants twice.
            var allGrantTypes = new List<string>();
            var configGrantTypes = client.GetSection("AllowedGrantTypes").GetChildren().Select(v => v.Value).ToList();
            foreach (var grantType in configGrantTypes)
            {
                if (grantType == "Implicit")
                {
                    allGrantTypes.AddRange(GrantTypes.Implicit);
                }

                if (grantType == "Code")
                {
                    allGrantTypes.AddRange(GrantTypes.Code);
                }

                if (grantType == "Hybrid")
                {
                    allGrantTypes.AddRange(GrantTypes.Hybrid);
                }

                if (grantType == "ResourceOwnerPassword")
                {
                    allGrantTypes.AddRange(GrantTypes.ResourceOwnerPassword);
                }

                if (grantType == "ClientCredentials")
                {
                    allGrantTypes.AddRange(GrantTypes.ClientCredentials);
                }
            }

            return allGrantTypes;
        }
    }
}
