using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using Newtonsoft.Json.Linq;
using VALNOTEC.BELROTIX.Estimator.Reports.Definitions;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Tests
{
    /// <summary>
    /// The report designer's model and the report storage it works on.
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
            Assert.Equal(new[] { "Bid Cost Worksheet", "Estimate Text", "Travel Detail" }, ((JObject)model["reportUrls"]).Properties().Select(p => p.Name).OrderBy(n => n));

            var unknown = await server.Client.GetAsync("/ReportDesigner/GetReportDesignerModel?reportUrl=Nope");
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
            Assert.Contains("Sorry, there was an error.", await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public void SavesAndLoadsReportLayouts()
        {
            var storage = ReportStorageWebExtension.Current;
            var report = new TravelDetail { DisplayName = "My Travel" };

            var url = storage.SetNewData(report, "My Travel");
            XtraReport loaded;
            using (var stream = new MemoryStream(storage.GetData(url)))
            {
                loaded = XtraReport.FromStream(stream, true);
            }

            Assert.Contains(url, storage.GetUrls().Keys);
            Assert.IsType<TravelDetail>(loaded);
            Assert.Equal("ProposalTravel", ((TravelDetail)loaded).ModelName);
            Assert.Equal("TravelEstimateData", loaded.AllControls<DetailReportBand>().Single().DataMember);
            Assert.Throws<VALNOTEC.BELROTIX.Reports.Storage.ReportNotFoundException>(() => storage.SetData(report, "Unknown"));
        }
    }
}
