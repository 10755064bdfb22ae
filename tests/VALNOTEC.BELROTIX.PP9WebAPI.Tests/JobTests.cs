/*
 * Drives the running site over HTTP through the shared collection fixture. Each job test builds a
 * request whose connection info and payload are compressed with CompressionService. It sends the
 * request as a GET query or a POST body through the site's helpers. Every job expects the same
 * refusal: status 500, a single error under the connecting area with one message that starts with
 * the refusal text, and the same two texts joined in the reason phrase. Listing data servers is
 * checked against the names read from the data server's configuration.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using Xunit;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    /// <summary>
    /// The jobs of the PP9 Web API against the PP9 data server stand-in. Listing the data servers needs no workspace;
    /// every job that opens a workspace meets the product registration check first, and the site's key (Web.config,
    /// not a registered key) is refused there.
    /// </summary>
    [Collection(PP9WebApiCollection.Name)]
    public class JobTests
    {
        /// <summary>
        /// Key of the single error, and also the start of the reason phrase.
        /// </summary>
        private const string ConnectingArea = "Unable to connect to the BELROTIX 9 server";
        /// <summary>
        /// Start of the error message. The reason phrase must begin with the area, ". ", and this
        /// text: "Unable to connect to the BELROTIX 9 server. Max Registration Attempts".
        /// </summary>
        private const string RegistrationRefusal = "Max Registration Attempts";

        /// <summary>
        /// One instance is shared by every test in the collection, so all tests talk to the same
        /// running site and data server process.
        /// </summary>
        private readonly PP9WebApiSite site;

        public JobTests(PP9WebApiSite site)
        {
            this.site = site;
        }

        [Fact]
        public async Task Listing_data_servers_returns_those_the_data_center_offers()
        {
            var response = await site.Client.GetAsync("api/DataServer");

            var dataServers = (await PP9WebApiSite.ReadAsync<DataServerResponse>(response)).DataServers;
            // Arrays are compared element by element, so the API must list the servers in the
            // order of the configured keys.
            Assert.Equal(site.DataServerNames, dataServers.Select(item => item.Name).ToArray());
            Assert.All(dataServers, item => Assert.False(string.IsNullOrEmpty(item.Description)));
        }

        [Fact]
        public async Task Listing_proposals_is_refused_by_the_registration_check()
        {
            // GET sends the whole serialized request in the query string.
            var response = await site.GetAsync("api/Proposal", new ConnectionInfoRequest { ConnectionInfo = await ConnectionInfoAsync() });

            await AssertRegistrationRefusalAsync(response);
        }

        [Fact]
        public async Task Creating_a_proposal_is_refused_by_the_registration_check()
        {
            var proposal = new ProposalDTO { Name = "Budget", Version = "1", StartDate = new DateTime(2027, 1, 1), EndDate = new DateTime(2027, 12, 31) };

            // POST sends the serialized request as a JSON body, with the proposal compressed
            // inside it.
            var response = await site.PostAsync("api/Proposal", new ProposalRequest
            {
                ConnectionInfo = await ConnectionInfoAsync(),
                Proposal = await CompressionService.CompressAsync(proposal),
            });

            await AssertRegistrationRefusalAsync(response);
        }

        [Fact]
        public async Task Reading_tasks_is_refused_by_the_registration_check()
        {
            var response = await site.GetAsync("api/Task", new TaskRequest
            {
                ConnectionInfo = await ConnectionInfoAsync(),
                ProposalNameVersion = await CompressionService.CompressAsync(new ProposalNameVersionDTO { Name = "Budget", Version = "1" }),
            });

            await AssertRegistrationRefusalAsync(response);
        }

        [Fact]
        public async Task Reading_summary_fields_is_refused_by_the_registration_check()
        {
            var response = await site.GetAsync("api/SummaryField", new SummaryFieldRequest
            {
                ConnectionInfo = await ConnectionInfoAsync(),
                ProposalNameVersion = await CompressionService.CompressAsync(new ProposalNameVersionDTO { Name = "Budget", Version = "1" }),
            });

            await AssertRegistrationRefusalAsync(response);
        }

        [Fact]
        public async Task Reading_the_library_is_refused_by_the_registration_check()
        {
            var response = await site.GetAsync("api/Curve", new ConnectionInfoRequest { ConnectionInfo = await ConnectionInfoAsync() });

            await AssertRegistrationRefusalAsync(response);
        }

        [Fact]
        public async Task Importing_a_proposal_is_refused_by_the_registration_check()
        {
            // Uses the import contracts' ProposalRequest, not the one in Contracts. The ProposalId
            // is a fresh Guid, and the refusal is expected whatever it names.
            var response = await site.GetAsync("api/ImportProposal", new Import.Contracts.ProposalRequest
            {
                ConnectionInfo = await ConnectionInfoAsync(),
                Mappings = await CompressionService.CompressAsync(new Import.Contracts.ImportProposalMappings { ProposalId = Guid.NewGuid() }),
            });

            await AssertRegistrationRefusalAsync(response);
        }

        private Task<byte[]> ConnectionInfoAsync()
        {
            // Targets the first configured data server; DataServerNames[0] throws if the
            // configuration lists none.
            return CompressionService.CompressAsync(new ConnectionInfoDTO { ConnectionName = site.DataServerNames[0], Username = "admin", Password = "admin" });
        }

        private static async Task AssertRegistrationRefusalAsync(HttpResponseMessage response)
        {
            // ReadErrorsAsync first asserts status 500, then decompresses the body into the error
            // collection.
            var errors = await PP9WebApiSite.ReadErrorsAsync(response);

            // Assert.Single fails on zero or several entries and returns the only one.
            var error = Assert.Single(errors);
            Assert.Equal(ConnectingArea, error.Key);
            Assert.StartsWith(RegistrationRefusal, Assert.Single(error.Value));
            Assert.StartsWith(ConnectingArea + ". " + RegistrationRefusal, response.ReasonPhrase);
        }
    }
}
