using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Tests
{
    /// <summary>
    /// The report designer's model and the report designer's requests (/DXXRD) on the report storage.
    /// </summary>
    [Collection(ReportsServer.Collection)]
    public class ReportDesignerTests
    {
        private readonly ReportsServer server;

        public ReportDesignerTests(ReportsServer server)
        {
            this.server = server;
        }

        [Fact]
        public async Task GivesTheDesignerModelWithTheSchemasOfAllReportModels()
        {
            var response = await server.Client.GetStringAsync("/ReportDesigner/GetReportDesignerModel?reportUrl=Estimate%20Text");

            var model = JObject.Parse(response);
            Assert.Equal("Estimate Text", (string)model["reportUrl"]);
            var text = model["dataSources"].Single(d => (string)d["name"] == "ProposalText");
            var summaries = text["fields"].Single(f => (string)f["name"] == "SummaryText");
            Assert.Contains("SummarySOW", summaries["fields"].Select(f => (string)f["name"]));
            Assert.Subset(((JObject)model["reportUrls"]).Properties().Select(p => p.Name).ToHashSet(), new[] { "Bid Cost Worksheet", "Estimate Text", "Travel Detail" }.ToHashSet());

            var unknown = await server.Client.GetAsync("/ReportDesigner/GetReportDesignerModel?reportUrl=Nope");
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
            Assert.Contains("Sorry, there was an error.", await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SavesReportLayoutsThroughTheDesigner()
        {
            var opened = await server.DesignerJson("getData", new JObject { ["reportUrl"] = "Travel Detail" }.ToString());
            Assert.True((bool)opened["success"], opened.ToString());
            var layout = JsonConvert.DeserializeXNode((string)opened["result"]["reportLayout"]);
            Assert.Contains("TaskGrouping", layout.Root.Element("Parameters").Elements("Item").Select(p => (string)p.Attribute("Name")));
            var title = layout.Descendants().Single(e => (string)e.Attribute("Text") == "Travel Detail");

            title.SetAttributeValue("Text", "Travel Detail (revised)");
            var saved = await server.DesignerJson("setData", Save(layout, "Travel Detail"));
            title.SetAttributeValue("Text", "Trip Summary");
            var added = await server.DesignerJson("setNewData", Save(layout, "Trip Summary"));
            var refused = await server.DesignerJson("setData", Save(layout, "Unknown"));

            Assert.Equal("Travel Detail", (string)saved["result"]);
            var url = (string)added["result"];
            var model = JObject.Parse(await server.Client.GetStringAsync("/ReportDesigner/GetReportDesignerModel?reportUrl=" + Uri.EscapeDataString(url)));
            Assert.Contains(url, ((JObject)model["reportUrls"]).Properties().Select(p => p.Name));
            Assert.Contains("\"Trip Summary\"", (string)(await server.DesignerJson("getData", new JObject { ["reportUrl"] = url }.ToString()))["result"]["reportLayout"]);
            Assert.Contains("\"Travel Detail (revised)\"", (string)(await server.DesignerJson("getData", new JObject { ["reportUrl"] = "Travel Detail" }.ToString()))["result"]["reportLayout"]);
            Assert.Equal("NotFound", (string)refused["result"]["codeText"]);

            var preview = await server.DesignerJson("initializePreview", Save(layout, url));
            Assert.True((bool)preview["success"], preview.ToString());
            Assert.Contains("TaskGrouping", preview["result"]["parametersInfo"]["parameters"].Select(p => (string)p["name"]));
        }

        private static string Save(XDocument layout, string url) =>
            new JObject { ["reportLayout"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(layout.ToString())), ["reportUrl"] = url }.ToString();
    }
}
