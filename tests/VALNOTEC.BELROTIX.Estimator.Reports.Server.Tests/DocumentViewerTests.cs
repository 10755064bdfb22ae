using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using SampleData = VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Tests
{
    /// <summary>
    /// The document viewer (/DXXRDV1) over the in-memory report data: open a report with the
    /// parameters of its model, build its document, read its pages and export it.
    /// </summary>
    [Collection(ReportsServer.Collection)]
    public class DocumentViewerTests
    {
        private static readonly string Proposal = SampleData.ProposalId.ToString();
        private readonly ReportsServer server;

        public DocumentViewerTests(ReportsServer server)
        {
            this.server = server;
        }

        [Fact]
        public async Task OpensAReportWithTheParametersOfItsModel()
        {
            var opened = await server.ViewerJson("openReport", "Bid Cost Worksheet?ProposalSelection=" + Proposal);

            Assert.True((bool)opened["success"], opened.ToString());
            var parameters = (JArray)opened["result"]["parametersInfo"]["parameters"];
            var proposal = parameters.Single(p => (string)p["name"] == "ProposalSelection");
            Assert.Equal(Proposal, (string)proposal["value"]);
            Assert.False((bool)proposal["visible"]);
            var taskGrouping = parameters.Single(p => (string)p["name"] == "TaskGrouping");
            Assert.Equal(new[] { "WBS", "TASK", "BIDDER" }, taskGrouping["lookUpValues"].Select(v => (string)v["description"]));
        }

        [Fact]
        public async Task BuildsTheDocumentOfAReportAndExportsIt()
        {
            var document = await Build("Bid Cost Worksheet", new JObject { ["TaskGrouping"] = -1 });

            var status = await server.ViewerJson("getBuildStatus", new JObject { ["documentId"] = document }.ToString());
            Assert.True((bool)status["result"]["completed"]);
            var page = await Page(document, 0);
            Assert.Contains("TASK: T1 - Description T1", page);
            Assert.Contains("Resource 1", page);
            Assert.Contains("Total Labor", page);

            var pdf = await server.Viewer("exportTo", new JObject { ["documentId"] = document, ["format"] = "pdf" }.ToString());
            Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("%PDF-", System.Text.Encoding.ASCII.GetString(await pdf.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task FiltersTheReportDataByTheDataFilter()
        {
            var document = await Build("Bid Cost Worksheet", new JObject { ["TaskGrouping"] = -1, ["DataFilter"] = "[ResourceName] = 'Resource 2'" });

            var page = await Page(document, 0);
            Assert.Contains("Resource 2", page);
            Assert.DoesNotContain("Resource 1", page);
        }

        [Fact]
        public async Task GroupsTheResourcesInnermostPastAResourceFieldThatIsNotFound()
        {
            var grouping = new JArray(ReportItemDefinitions.Fields.ResourceFieldTypeId.ToString(), Guid.NewGuid().ToString(), ReportItemDefinitions.Fields.ResourceFieldResourceId.ToString());
            var document = await Build("Bid Cost Worksheet", new JObject { ["TaskGrouping"] = -1, ["ResourceGrouping"] = grouping });

            var page = await Page(document, 0);
            Assert.Contains("Total Labor", page);
            Assert.DoesNotContain("Total Resource 1", page);
        }

        [Fact]
        public async Task RefusesToBuildWithoutAProposal()
        {
            var opened = await server.ViewerJson("openReport", "Travel Detail");
            var build = new JObject { ["reportId"] = opened["result"]["reportId"], ["parameters"] = new JObject() };

            var started = await server.ViewerJson("startBuild", build.ToString());

            Assert.False((bool)started["success"]);
            Assert.Equal("ParameterValidation", (string)started["result"]["codeText"]);
        }

        [Fact]
        public async Task RefusesToBuildWithANullProposal()
        {
            var opened = await server.ViewerJson("openReport", "Travel Detail");
            var build = new JObject { ["reportId"] = opened["result"]["reportId"], ["parameters"] = new JObject { ["ProposalSelection"] = null } };

            var started = await server.ViewerJson("startBuild", build.ToString());

            Assert.False((bool)started["success"]);
            Assert.Equal("ParameterValidation", (string)started["result"]["codeText"]);
        }

        [Fact]
        public async Task BuildsTheTextsOfTheProposal()
        {
            var document = await Build("Estimate Text", new JObject { ["PrintSOW"] = true });

            var page = await Page(document, 0);
            Assert.Contains("1.1.1 - PBS 1.1.1 Description", page);
            Assert.Contains("Statement of Work", page);
        }

        [Fact]
        public async Task BuildsTheTravelOfTheProposal()
        {
            var document = await Build("Travel Detail", new JObject { ["TaskGrouping"] = -1, ["PageNumbering"] = 2 });

            var page = await Page(document, 0);
            Assert.Contains("Trip 1 - Headquarters", page);
            Assert.Contains("Lodging", page);
            Assert.Contains("120.00", page);
            Assert.Contains(">1 / 1<", page);
        }

        [Fact]
        public async Task BuildsAtTotalPriceALayoutWithoutTheDisclosureCostList()
        {
            var opened = await server.DesignerJson("getData", new JObject { ["reportUrl"] = "Travel Detail" }.ToString());
            var layout = JsonConvert.DeserializeXNode((string)opened["result"]["reportLayout"]);
            layout.Descendants().Where(e => (string)e.Attribute("Name") == "DisclosureCostList").Remove();
            var saved = new JObject { ["reportLayout"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(layout.ToString())), ["reportUrl"] = "Travel Without Disclosure List" };
            var url = (string)(await server.DesignerJson("setNewData", saved.ToString()))["result"];

            var document = await Build(url, new JObject { ["TaskGrouping"] = -1, ["DisclosureFormat"] = 2 });

            Assert.Contains("Lodging", await Page(document, 0));
        }

        private async Task<string> Build(string report, JObject parameters)
        {
            var opened = await server.ViewerJson("openReport", report + "?ProposalSelection=" + Proposal);
            Assert.True((bool)opened["success"], opened.ToString());
            parameters["ProposalSelection"] = Proposal;
            var build = new JObject { ["reportId"] = opened["result"]["reportId"], ["parameters"] = parameters };
            var started = await server.ViewerJson("startBuild", build.ToString());
            Assert.True((bool)started["success"], started.ToString());
            return (string)started["result"]["documentId"];
        }

        private async Task<string> Page(string document, int index)
        {
            var page = await server.ViewerJson("getPage", new JObject { ["documentId"] = document, ["pageIndex"] = index }.ToString());
            Assert.True((bool)page["success"], page.ToString());
            return System.Net.WebUtility.HtmlDecode((string)page["result"]["content"]);
        }
    }
}
