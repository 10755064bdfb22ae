using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Tests
{
    /// <summary>
    /// /Licensing/* with the administrator's reference token: data and seats are read, every key
    /// and licence action is refused (the key has no licences; nothing was ever activated).
    /// </summary>
    [Collection(AuthorizationServerCollection.Name)]
    public class LicensingApiTests
    {
        private readonly AuthorizationServer server;

        public LicensingApiTests(AuthorizationServer server) => this.server = server;

        [Fact]
        public async Task Licensing_data_and_seats_are_read_and_key_actions_refuse_a_key_without_licences()
        {
            using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));

            var data = JObject.Parse(await client.GetStringAsync("/Licensing/GetLicensingData"));
            Assert.Equal(RegistrationStrings.LicenseInvalid, (string)data["licenseStatus"]);
            Assert.False((bool)data["hasRegistrationData"]);
            Assert.Equal("0", await client.GetStringAsync("/Licensing/GetTotalSeats"));

            var key = new { Key = AccountTests.KeyWithoutLicences, Response = "10000-20000-30000-40000-50000-60000-12345-5-1239-0071", ProcessType = "Activation", NeedsToActivate = true };
            foreach (var action in new[] { "ActivateOnLine", "CreateChallengeKey", "ValidateProductKey" })
                await AssertRefusedAsync(client, action, key, RegistrationStrings.Registration_KeyNotValid);
        }

        [Fact]
        public async Task A_stored_licence_never_activated_is_neither_synchronized_nor_deactivated()
        {
            using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));
            var registration = AuthorizationServer.Registration(KeyType.Full, DateTime.MinValue, 0);
            var activation = Activation.Factory.Create(EntityId.NextId(), null, "127.0.0.1_estimator");

            await server.WithLicenceAsync(registration, activation, async () =>
            {
                var data = JObject.Parse(await client.GetStringAsync("/Licensing/GetLicensingData"));
                Assert.Equal(RegistrationStrings.LicenseInvalid, (string)data["licenseStatus"]);
                Assert.True((bool)data["hasRegistrationData"]);
                Assert.True((bool)data["allowSync"]);

                await AssertRefusedAsync(client, "SyncronizeOnLine", new { }, RegistrationStrings.LicenseNotActivated);
                await AssertRefusedAsync(client, "SyncronizeByCode", new { Response = "10000-20000-30000-40000-50000-60000-12345-5-1239-0071" }, RegistrationStrings.ActivationCode_Invalid);
                await AssertRefusedAsync(client, "DeactivateOnLine", new { }, RegistrationStrings.LicenseNotActivated);
                await AssertRefusedAsync(client, "DeactivateByCode", new { }, RegistrationStrings.LicenseNotActivated);
            });
        }

        private static async Task AssertRefusedAsync(HttpClient client, string action, object command, string message)
        {
            var response = await client.PostAsync("/Licensing/" + action, AuthorizationServer.Json(command));
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal(message, JToken.Parse(await response.Content.ReadAsStringAsync()).ToString());
        }
    }
}
