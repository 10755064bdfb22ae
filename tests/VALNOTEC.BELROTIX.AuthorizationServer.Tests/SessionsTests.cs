using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using Xunit;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Tests
{
    /// <summary>
    /// The active sessions API and their live push on the /events socket.
    /// </summary>
    [Collection(AuthorizationServerCollection.Name)]
    public class SessionsTests
    {
        private readonly AuthorizationServer server;

        public SessionsTests(AuthorizationServer server) => this.server = server;

        [Fact]
        public async Task Active_sessions_are_listed_and_one_is_revoked()
        {
            using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));
            var other = await server.GetTokenAsync(server.PlainUser);
            var otherKey = ReferenceTokenHashGenerator.GetHashedKey(other);

            var sessions = JArray.Parse(await client.GetStringAsync("/Sessions/GetActiveSessions"));
            var listed = sessions.Single(s => (string)s["key"] == otherKey);
            Assert.Equal(server.PlainUser.Email, (string)listed["userEmail"]);
            Assert.Equal("EstimatorFLEX", (string)listed["clientName"]);

            var revoked = JObject.Parse(await (await client.PostAsync("/Sessions/Revoke", AuthorizationServer.Json(new { ActiveSessions = new[] { otherKey } }))).Content.ReadAsStringAsync());
            Assert.Equal(otherKey, (string)revoked["success"].Single());
            Assert.DoesNotContain(JArray.Parse(await client.GetStringAsync("/Sessions/GetActiveSessions")), s => (string)s["key"] == otherKey);
        }

        [Fact]
        public async Task A_session_whose_client_is_gone_is_still_listed()
        {
            var key = "retired-" + Guid.NewGuid().ToString("N");
            using var scope = server.Services.CreateScope();
            var store = scope.ServiceProvider.GetRequiredService<IPersistedGrantStore>();
            var token = new ExtendedToken("access_token") { ClientId = "retired", CreationTime = DateTime.UtcNow, Lifetime = 3600 };
            await store.StoreAsync(new PersistedGrant
            {
                Key = key, Type = "reference_token", ClientId = "retired", SubjectId = server.PlainUser.Id.ToString(),
                CreationTime = token.CreationTime, Expiration = token.CreationTime.AddSeconds(3600),
                Data = scope.ServiceProvider.GetRequiredService<IPersistentGrantSerializer>().Serialize(token)
            });
            try
            {
                using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));
                var listed = JArray.Parse(await client.GetStringAsync("/Sessions/GetActiveSessions")).Single(s => (string)s["key"] == key);
                Assert.Null((string)listed["clientName"]);
            }
            finally
            {
                await store.RemoveAsync(key);
            }
        }

        [Fact]
        public async Task A_subscription_with_the_sessions_page_token_receives_the_session_of_a_new_grant()
        {
            using var client = server.CreateClient(await server.GetTokenAsync(server.Administrator));
            // The sessions page, here as the revoke answer for no session, carries the socket's token.
            var page = WebUtility.HtmlDecode(await (await client.PostAsync("/Sessions/Revoke", AuthorizationServer.Json(new { ActiveSessions = new string[0] }))).Content.ReadAsStringAsync());
            Assert.Contains("Sorry, you are unable to revoke your own access.", page);
            var token = Regex.Match(page, "data-token=\"([^\"]+)\"").Groups[1].Value;

            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(server.Url.Replace("http:", "ws:") + "/events"), CancellationToken.None);
            await SendAsync(socket, new { Handler = "Subscribe", Token = token, Payload = new { SourceName = "ActiveSessions" } });
            var reply = await ReceiveAsync(socket);
            Assert.True((bool)reply["success"], reply.ToString());

            // A new grant of the plain user: its live token is revoked first, so the next one is stored anew.
            await RevokeAsync(await server.GetTokenAsync(server.PlainUser));
            await server.GetTokenAsync(server.PlainUser);

            JObject pushed;
            do pushed = await ReceiveAsync(socket); while ((string)pushed["action"] != "Add");
            Assert.Equal("ActiveSessions", (string)pushed["source"]);
            Assert.Equal(server.PlainUser.Email, (string)pushed["data"]["userEmail"]);
        }

        [Fact]
        public async Task Without_required_authorization_a_subscription_needs_no_token()
        {
            var (host, url) = await server.StartAsync(new Dictionary<string, string>(server.Connection) { ["RealTimeData:RequireAuthorization"] = "false" });
            using (host)
            {
                JObject reply;
                using (var socket = new ClientWebSocket())
                {
                    await socket.ConnectAsync(new Uri(url.Replace("http:", "ws:") + "/events"), CancellationToken.None);
                    await SendAsync(socket, new { Handler = "Subscribe", Payload = new { SourceName = "ActiveSessions" } });
                    reply = await ReceiveAsync(socket);
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                }
                await host.StopAsync();
                Assert.True((bool)reply["success"], reply.ToString());
            }
        }

        [Fact]
        public async Task A_message_without_handler_or_payload_is_a_bad_request()
        {
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(server.Url.Replace("http:", "ws:") + "/events"), CancellationToken.None);
            await SendAsync(socket, new { Token = "none" });
            Assert.Equal("No handler specified.", (string)(await ReceiveAsync(socket))["message"]);
        }

        [Fact]
        public async Task A_message_sent_in_two_frames_is_read_as_one()
        {
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(server.Url.Replace("http:", "ws:") + "/events"), CancellationToken.None);
            var message = Encoding.UTF8.GetBytes(JObject.FromObject(new { Handler = "Unknown", Payload = new { } }).ToString());
            await socket.SendAsync(new ArraySegment<byte>(message, 0, 5), WebSocketMessageType.Text, false, CancellationToken.None);
            await socket.SendAsync(new ArraySegment<byte>(message, 5, message.Length - 5), WebSocketMessageType.Text, true, CancellationToken.None);
            Assert.Equal("No matching handler found.", (string)(await ReceiveAsync(socket))["message"]);
        }

        [Fact]
        public async Task A_handler_that_cannot_be_created_does_not_stop_the_others()
        {
            var provider = new ServiceCollection().AddSingleton<IEventHandlerManager, EventHandlerManager>().BuildServiceProvider();
            var manager = provider.GetRequiredService<IEventHandlerManager>();
            manager.AddEventHandler(typeof(UncreatableHandler));
            manager.AddEventHandler(typeof(CountingHandler));
            var raised = new CountedEvent();

            await new EventHandlerInvoker(provider).Raise(raised);
            Assert.Equal(1, raised.Handled);
        }

        public class CountedEvent : AuthorizationEvent { public int Handled; }

        public class UncreatableHandler : IEventHandler<CountedEvent>
        {
            public UncreatableHandler(IServiceProvider services) => throw new InvalidOperationException();
            public Task Handle(CountedEvent @event) => Task.CompletedTask;
        }

        public class CountingHandler : IEventHandler<CountedEvent>
        {
            public CountingHandler(IServiceProvider services) { }
            public Task Handle(CountedEvent @event) { @event.Handled++; return Task.CompletedTask; }
        }

        private async Task RevokeAsync(string token)
        {
            using var client = server.CreateClient();
            var response = await client.PostAsync("/connect/revocation", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = "estimatorflex",
                ["client_secret"] = "estimatorflex-secret",
                ["token"] = token
            }));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        }

        private static Task SendAsync(WebSocket socket, object message) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(JObject.FromObject(message).ToString()), WebSocketMessageType.Text, true, CancellationToken.None);

        private static async Task<JObject> ReceiveAsync(WebSocket socket)
        {
            var buffer = new byte[65536];
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var result = await socket.ReceiveAsync(buffer, timeout.Token);
            return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
        }
    }
}
