using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Reports.WebApi.Tests
{
    /// <summary>
    /// Report data from the Estimator Web API source: the reports server asks the Web API, with the bearer token of
    /// the viewer's request, for the data of a proposal created through the domain.
    /// </summary>
    [Collection(ReportsServerWithWebApi.Collection)]
    public class WebApiSourceTests
    {
        private readonly ReportsServerWithWebApi server;

        public WebApiSourceTests(ReportsServerWithWebApi server)
        {
            this.server = server;
        }

        [Fact]
        public async Task BuildsAReportFromTheEstimatesOfTheProposal()
        {
            var proposal = (await server.Database.CreateProposalAsync("Radar upgrade", "T100", "Antenna design",
                ("Systems engineer", 120), ("Drafter", 40))).ToString();
            var client = server.CreateClient("token");

            var opened = await ReportsServerWithWebApi.Viewer(client, "openReport", "Bid Cost Worksheet?ProposalSelection=" + proposal);
            Assert.True((bool)opened["success"], opened.ToString());
            var build = new JObject
            {
                ["reportId"] = opened["result"]["reportId"],
                ["parameters"] = new JObject { ["ProposalSelection"] = proposal, ["TaskGrouping"] = -1 }
            };
            var started = await ReportsServerWithWebApi.Viewer(client, "startBuild", build);
            Assert.True((bool)started["success"], started.ToString());

            var page = await ReportsServerWithWebApi.Viewer(client, "getPage",
                new JObject { ["documentId"] = started["result"]["documentId"], ["pageIndex"] = 0 });
            Assert.True((bool)page["success"], page.ToString());
            var content = WebUtility.HtmlDecode((string)page["result"]["content"]);
            Assert.Contains("Radar upgrade", content);
            Assert.Contains("T100 - Antenna design", content);
            // Hours, and their direct cost at the resources' rate of 100 an hour.
            Assert.Contains("Systems engineer", content);
            Assert.Contains("120.00", content);
            Assert.Contains("12,000", content);
            Assert.Contains("Drafter", content);
            Assert.Contains("40.00", content);
            Assert.Contains("4,000", content);
        }

        [Fact]
        public async Task BuildsAReportForADateRangeUnderADayFirstCulture()
        {
            var proposal = (await server.Database.CreateProposalAsync("Sonar refit", "T200", "Hull survey",
                ("Surveyor", 80))).ToString();
            var client = server.CreateClient("token");
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                var opened = await ReportsServerWithWebApi.Viewer(client, "openReport", "Bid Cost Worksheet?ProposalSelection=" + proposal);
                var build = new JObject
                {
                    ["reportId"] = opened["result"]["reportId"],
                    ["parameters"] = new JObject { ["ProposalSelection"] = proposal, ["TaskGrouping"] = -1,
                        ["StartDate"] = "2026-12-31", ["EndDate"] = "2027-06-30" }
                };
                var started = await ReportsServerWithWebApi.Viewer(client, "startBuild", build);
                Assert.True((bool)started["success"], started.ToString());

                var page = await ReportsServerWithWebApi.Viewer(client, "getPage",
                    new JObject { ["documentId"] = started["result"]["documentId"], ["pageIndex"] = 0 });
                Assert.Contains("Surveyor", WebUtility.HtmlDecode((string)page["result"]["content"]));
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.CurrentCulture = culture ?? CultureInfo.InvariantCulture;
            }
        }

        [Fact]
        public async Task RefusesTheReportDataToARequestWithoutToken()
        {
            var proposal = Guid.NewGuid().ToString();
            var client = server.CreateClient(null);

            var opened = await ReportsServerWithWebApi.Viewer(client, "openReport", "Bid Cost Worksheet?ProposalSelection=" + proposal);

            Assert.False((bool)opened["success"], opened.ToString());
            Assert.Equal("FailLogin", (string)opened["result"]["codeText"]);
            Assert.Equal("You are not authorized to access reports.", (string)opened["result"]["errorMessage"]);
        }
    }
}
