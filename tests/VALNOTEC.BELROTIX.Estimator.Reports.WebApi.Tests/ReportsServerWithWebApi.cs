/*
 * Starts two in-process hosts for tests. The Estimator Web API listens on a real loopback socket
 * at a port the OS picks and takes its settings from a fresh EstimatorDatabase. The reports server
 * runs on an in-memory test server, with its data source switched to the Web API at that address.
 * InitializeAsync must finish before CreateClient is used, because the reports server's settings
 * need the Web API's bound address. DisposeAsync tears the hosts down in reverse order. Tests
 * share one instance through the xUnit collection, make clients with CreateClient and send viewer
 * actions through the static Viewer helper, which returns the parsed JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;
using VALNOTEC.BELROTIX.Estimator.Reports.Server.Core;
using WebApiStartup = VALNOTEC.BELROTIX.Estimator.WebApi.Startup;

namespace VALNOTEC.BELROTIX.Estimator.Reports.WebApi.Tests
{
    /// <summary>
    /// The reports server started in process from its own Program with the Web API data source, pointed at the
    /// Estimator Web API stand-in listening on 127.0.0.1 over a database of its own.
    /// </summary>
    public sealed class ReportsServerWithWebApi : IAsyncLifetime
    {
        /// <summary>One server for all tests: the report storage it registers is global.</summary>
        public const string Collection = "Reports server with the Web API source";

        private IHost webApi;
        private IHost reportsServer;

        public EstimatorDatabase Database { get; private set; }

        public async Task InitializeAsync()
        {
            Database = new EstimatorDatabase();

            // The Web API reads the database's configuration, with default logging lowered to
            // Warning. Port 0 lets the OS choose a free port, so the address is not fixed in
            // advance.
            webApi = Host.CreateDefaultBuilder(new string[0])
                .ConfigureAppConfiguration(config => config
                    .AddConfiguration(Database.Configuration)
                    .AddInMemoryCollection(new Dictionary<string, string> { ["Logging:LogLevel:Default"] = "Warning" }))
                .ConfigureWebHostDefaults(web => web.UseStartup<WebApiStartup>().UseUrls("http://127.0.0.1:0"))
                .Build();
            await webApi.StartAsync();
            // The real port is known only after StartAsync, so the address is read back from the
            // server's addresses feature. First takes the single URL that UseUrls asked for.
            var webApiUrl = webApi.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

            // The reports server is built from its own Program's host builder, so its real service
            // setup runs. The in-memory entries added here select the Web API source at the
            // address just read. UseTestServer replaces the socket server, so requests go through
            // GetTestClient.
            reportsServer = Program.CreateHostBuilder(new string[0])
                .ConfigureAppConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["DataSource:SourceType"] = "WebApi",
                    ["DataSource:WebApiUrl"] = webApiUrl
                }))
                .ConfigureWebHost(web => web.UseTestServer())
                .Build();
            await reportsServer.StartAsync();
        }

        public async Task DisposeAsync()
        {
            // Hosts stop in reverse order of start: the reports server reads from the Web API, and
            // the Web API uses the database.
            await reportsServer.StopAsync();
            reportsServer.Dispose();
            await webApi.StopAsync();
            webApi.Dispose();
            Database.Dispose();
        }

        /// <summary>A client of the document viewer, sending the bearer token given (none when null).</summary>
        public HttpClient CreateClient(string token)
        {
            var client = reportsServer.GetTestClient();
            // A null token leaves the Authorization header unset, which lets a test exercise an
            // unauthenticated request.
            if (token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return client;
        }

        /// <summary>Sends a document viewer action and returns its JSON answer.</summary>
        public static async Task<JObject> Viewer(HttpClient client, string actionKey, JToken arg)
        {
            // The action key and its argument are posted as a form to the viewer endpoint. A
            // JValue argument is sent as its raw string and anything else as JSON text; either is
            // URL-escaped before form encoding adds its own encoding.
            var response = await client.PostAsync("/DXXRDV1", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["actionKey"] = actionKey,
                ["arg"] = Uri.EscapeDataString(arg is JValue value ? (string)value : arg.ToString())
            }));
            // The status code is not checked. The JSON body carries success and any error details,
            // and callers assert on those.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// Binds the collection name to the fixture, so every test class marked with that collection
    /// gets the same started servers.
    /// </summary>
    [CollectionDefinition(ReportsServerWithWebApi.Collection)]
    public class ReportsServerWithWebApiCollection : ICollectionFixture<ReportsServerWithWebApi>
    {
    }
}
