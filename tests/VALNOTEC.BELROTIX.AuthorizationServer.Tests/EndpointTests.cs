using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Tests
{
    [Collection(AuthorizationServerCollection.Name)]
    public class EndpointTests
    {
        private readonly AuthorizationServer server;

        public EndpointTests(AuthorizationServer server) => this.server = server;

        [Fact]
        public async Task A_password_grant_token_is_introspected_answers_userinfo_and_is_revoked()
        {
            using var client = server.CreateClient();
            var discovery = JObject.Parse(await client.GetStringAsync("/.well-known/openid-configuration"));
            Assert.Equal(server.Url + "/connect/token", (string)discovery["token_endpoint"]);
            Assert.Equal(server.Url + "/connect/introspect", (string)discovery["introspection_endpoint"]);

            var (status, body) = await server.RequestTokenAsync(server.Administrator.Email, AuthorizationServer.Password);
            Assert.Equal(HttpStatusCode.OK, status);
            var token = (string)body["access_token"];

            Assert.True((bool)(await IntrospectAsync(client, token))["active"]);

            using (var bearer = server.CreateClient(token))
            {
                var userInfo = JObject.Parse(await bearer.GetStringAsync("/connect/userinfo"));
                Assert.Equal(server.Administrator.Id.ToString(), (string)userInfo["sub"]);
            }

            var revocation = await client.PostAsync("/connect/revocation", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = "estimatorflex",
                ["client_secret"] = "estimatorflex-secret",
                ["token"] = token,
                ["token_type_hint"] = "access_token"
            }));
            Assert.Equal(HttpStatusCode.OK, revocation.StatusCode);
            Assert.False((bool)(await IntrospectAsync(client, token))["active"]);
        }

        private static async Task<JObject> IntrospectAsync(HttpClient client, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/connect/introspect")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = token })
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                System.Convert.ToBase64String(Encoding.UTF8.GetBytes("authorizationserverlivedata:authorizationserverlivedata-secret")));
            var response = await client.SendAsync(request);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
