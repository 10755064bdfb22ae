using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Tests
{
    [Collection(AuthorizationServerCollection.Name)]
    public class RuleTests
    {
        private readonly AuthorizationServer server;

        public RuleTests(AuthorizationServer server) => this.server = server;

        [Fact]
        public async Task A_wrong_password_and_a_disabled_user_get_no_token_and_no_login()
        {
            Assert.Equal("invalid_grant", (string)(await server.RequestTokenAsync(server.Administrator.Email, "Wrong#2026")).Body["error"]);
            Assert.Equal("invalid_grant", (string)(await server.RequestTokenAsync(server.DisabledUser.Email, AuthorizationServer.Password)).Body["error"]);

            using var client = server.CreateClient();
            Assert.Contains("Invalid username or password", await AuthorizationServer.LoginAsync(client, server.Administrator.Email, "Wrong#2026"));
        }

        [Fact]
        public async Task A_bad_token_answers_499_and_a_role_without_the_right_is_refused()
        {
            using (var bad = server.CreateClient("not-a-token"))
            {
                Assert.Equal(499, (int)(await bad.GetAsync("/Licensing/GetLicensingData")).StatusCode);
            }

            using var plain = server.CreateClient(await server.GetTokenAsync(server.PlainUser));
            var data = await plain.GetAsync("/Licensing/GetLicensingData");
            Assert.Equal(HttpStatusCode.InternalServerError, data.StatusCode);
            Assert.Equal(new Infrastructure.NotEnoughRightsException().Message, JToken.Parse(await data.Content.ReadAsStringAsync()).ToString());
            var revoke = await plain.PostAsync("/Sessions/Revoke", AuthorizationServer.Json(new { ActiveSessions = new[] { "any" } }));
            Assert.Equal(new Infrastructure.NotEnoughRightsException().Message, JToken.Parse(await revoke.Content.ReadAsStringAsync()).ToString());
        }

        [Fact]
        public async Task The_sessions_page_token_has_no_rights_on_the_licensing_api()
        {
            using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));
            var page = WebUtility.HtmlDecode(await (await client.PostAsync("/Sessions/Revoke", AuthorizationServer.Json(new { ActiveSessions = new string[0] }))).Content.ReadAsStringAsync());
            using var pageToken = server.CreateClient(Regex.Match(page, "data-token=\"([^\"]+)\"").Groups[1].Value);
            var data = await pageToken.GetAsync("/Licensing/GetLicensingData");
            Assert.Equal(new Infrastructure.NotEnoughRightsException().Message, JToken.Parse(await data.Content.ReadAsStringAsync()).ToString());
        }

        [Fact]
        public async Task Expired_grants_are_removed_and_live_ones_kept()
        {
            var live = await server.GetTokenAsync(server.Administrator);
            var key = "expired-" + Guid.NewGuid().ToString("N");
            using (var scope = server.Services.CreateScope())
            {
                var services = scope.ServiceProvider;
                var created = DateTime.UtcNow.AddHours(-2);
                var token = new ExtendedToken("access_token") { ClientId = "estimatorflex", CreationTime = created, Lifetime = 60 };
                await services.GetRequiredService<IPersistedGrantStore>().StoreAsync(new PersistedGrant
                {
                    Key = key, Type = "reference_token", ClientId = "estimatorflex", SubjectId = server.PlainUser.Id.ToString(),
                    CreationTime = created, Expiration = created.AddSeconds(60),
                    Data = services.GetRequiredService<IPersistentGrantSerializer>().Serialize(token)
                });

                Assert.True(await services.GetRequiredService<IRemoveExpiredGrantsService>().RemoveExpiredGrants() >= 1);
                Assert.Null(await services.GetRequiredService<IPersistedGrantStore>().GetAsync(key));
                Assert.NotNull(await services.GetRequiredService<IPersistedGrantStore>().GetAsync(ReferenceTokenHashGenerator.GetHashedKey(live)));
            }
        }

        [Fact]
        public async Task Login_is_refused_for_an_expired_licence_and_for_no_free_seat()
        {
            using var client = server.CreateClient();

            await server.WithLicenceAsync(AuthorizationServer.Registration(KeyType.Evaluation, DateTime.Now.AddDays(-1), 5), null, async () =>
            {
                Assert.Contains(RegistrationStrings.LicenseExpired, await AuthorizationServer.LoginAsync(client, server.PlainUser.Email, AuthorizationServer.Password));
                Assert.True((await server.GetRegistrationAsync()).Expired);
            });

            await server.WithLicenceAsync(AuthorizationServer.Registration(KeyType.Evaluation, DateTime.Now.AddYears(1), 0), null, async () =>
                Assert.Contains(RegistrationStrings.MaximunNumberLogins, await AuthorizationServer.LoginAsync(client, server.PlainUser.Email, AuthorizationServer.Password)));
        }

        [Fact]
        public async Task A_full_key_with_an_expiration_date_expires_at_login_like_the_others()
        {
            using var client = server.CreateClient();
            var activation = Activation.Factory.Create(EntityId.NextId(), null, "127.0.0.1_estimator");

            await server.WithLicenceAsync(AuthorizationServer.Registration(KeyType.Full, DateTime.Now.AddDays(-1), 5), activation, async () =>
                Assert.Contains(RegistrationStrings.LicenseExpired, await AuthorizationServer.LoginAsync(client, server.PlainUser.Email, AuthorizationServer.Password)));
        }
    }
}
