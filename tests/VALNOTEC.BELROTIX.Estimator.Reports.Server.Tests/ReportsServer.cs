using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;
using VALNOTEC.BELROTIX.Estimator.Reports.Server.Core;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Tests
{
    /// <summary>
    /// The reports server started in process from its own Program (hosting.json and appsettings.json
    /// of the server: in-memory report data).
    /// </summary>
    public sealed class ReportsServer : IAsyncLifetime
    {
        /// <summary>One server for all tests: the report storage it registers is global.</summary>
        public const string Collection = "Reports server";

        private IHost host;

        public HttpClient Client { get; private set; }

        /// <summary>The server's services (report models, data context creator, report data).</summary>
        public IServiceProvider Services => host.Services;

        public async Task InitializeAsync()
        {
            host = Program.CreateHostBuilder(new string[0])
                .ConfigureWebHost(web => web.UseTestServer())
                .Build();
            await host.StartAsync();
            Client = host.GetTestClient();
        }

        public async Task DisposeAsync()
        {
            Client.Dispose();
            await host.StopAsync();
            host.Dispose();
        }

        /// <summary>Sends a document viewer action and returns the response.</summary>
        public Task<HttpResponseMessage> Viewer(string actionKey, string arg) =>
            Client.PostAsync("/DXXRDV1", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["actionKey"] = actionKey,
                ["arg"] = Uri.EscapeDataString(arg)
            }));

        public async Task<JObject> ViewerJson(string actionKey, string arg)
        {
            var response = await Viewer(actionKey, arg);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>Sends a report designer action (/DXXRD) and returns its JSON answer.</summary>
        public async Task<JObject> DesignerJson(string actionKey, string arg)
        {
            var response = await Client.PostAsync("/DXXRD", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["actionKey"] = actionKey,
                ["arg"] = Uri.EscapeDataString(arg)
            }));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }

    [CollectionDefinition(ReportsServer.Collection)]
    public class ReportsServerCollection : ICollectionFixture<ReportsServer>
    {
    }
}
