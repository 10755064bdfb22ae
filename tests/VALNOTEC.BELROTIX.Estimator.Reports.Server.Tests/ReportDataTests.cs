using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;
using VALNOTEC.BELROTIX.Reports.Model;
using SampleData = VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Tests
{
    /// <summary>
    /// The report data of each report model, read from the in-memory source into groups and fields
    /// by the server's model store, data context creator and runtime data source service.
    /// </summary>
    [Collection(ReportsServer.Collection)]
    public class ReportDataTests
    {
        private readonly ReportsServer server;

        public ReportDataTests(ReportsServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Reads the rows of the group at <paramref name="path"/> (group names from the top group
        /// down, split by '/'); each row gives the values of <paramref name="fields"/> joined by ':',
        /// the rows are joined by '|' in their order.
        /// </summary>
        [Theory]
        [InlineData("ProposalList", "ProposalList", "ProposalFullName:ProposalId", "DummyPrp, Ver. 1:{ProposalId}")]
        [InlineData("DisclosureCostList", "DisclosureCostList", "DisclosureCostName:DisclosureCostLevel:DisclosureCostProposalId", "Cost:0:{ProposalId}|Direct Cost:1:{ProposalId}|Total Price:2:{ProposalId}")]
        [InlineData("ResourceFieldList", "ResourceFieldList", "ResourceFieldName:ResourceFieldPosition:ResourceFieldType", "Accounting Calendar:-30:Entity|Class:-80:Entity|Indirect Pool:-70:Entity|Rate Band:-50:Entity|Resource:-90:Entity|Source Type:-40:Entity|Type:-100:Entity")]
        [InlineData("TaskCustomFields", "TaskCustomFieldList", "TaskCustomFieldName:TaskCustomFieldPosition", "BIDDER:1|TASK:-1|WBS:-2")]
        [InlineData("Proposal", "Proposal", "ProposalFullName:ProposalRateTableNames:ProposalDuration", "DummyPrp, Ver. 1:Direct Rates, Burden Rates:3")]
        [InlineData("Proposal", "Proposal/EstimateData", "Summary:TaskName:ResourceName:Hours:Units:DirectCost",
            "1.1.1:T1:Resource 1:10::100|1.1.1:T1:Resource 2:20::200|1.1.1:T2:Resource 3::30:300|1.1.2:T3:Resource 4:40::400|1.1.2:T3:Resource 5:50::500|1.2:T4:Resource 6:60::600|1.2.2:T5:Resource 7:70::700|2.1.1:T6:Resource 8:80::800")]
        [InlineData("ProposalText", "Proposal/SummaryText", "SummaryName:SummaryDescription:HasData", "1:PBS 1 Description:True|1.1.1:PBS 1.1.1 Description:True")]
        [InlineData("ProposalTravel", "ProposalTravel", "ProposalTraveTravelRateTable:ProposalTravelDaysPerMonth:ProposalTravelPeoplePerCar", "Travel Rates:21:2")]
        [InlineData("ProposalTravel", "ProposalTravel/TravelEstimateData", "TaskName:TravelName:TravelExpenseName:TravelExpenseCost:TravelEstimateTrips:DirectCost:TotalPrice",
            "T1:Trip 1:Airfare:450:2:900:990|T1:Trip 1:Lodging:360:2:720:792")]
        public async Task ReadsTheDataOfAReportModelIntoItsGroupsAndFields(string modelName, string path, string fields, string expected)
        {
            var data = await Read(modelName, new Dictionary<string, object>
            {
                ["ProposalSelection"] = SampleData.ProposalId.ToString(),
                ["PrintSOW"] = true
            });

            var names = path.Split('/');
            Assert.Equal(names[0], data.Data.Data.Group.Name);
            IEnumerable<RuntimeGroupData> rows = data.DataCollection;
            foreach (var name in names.Skip(1))
            {
                rows = rows.SelectMany(r => r.GetChildren(name) ?? Enumerable.Empty<RuntimeGroupData>()).ToList();
            }
            var actual = string.Join("|", rows.Select(r => string.Join(":", fields.Split(':').Select(f => r.Values[r.Group.GetField(f)].ToString()))));
            Assert.Equal(expected.Replace("{ProposalId}", SampleData.ProposalId.ToString()), actual);
        }

        [Fact]
        public async Task GroupsByTheTaskGroupingGivenAsAList()
        {
            var data = await Read("Proposal", new Dictionary<string, object>
            {
                ["ProposalSelection"] = SampleData.ProposalId.ToString(),
                ["TaskGrouping"] = new object[] { "-1" }
            });

            var rows = data.DataCollection.SelectMany(r => r.GetChildren("EstimateData"));
            Assert.Equal("T1|T1|T2|T3|T3|T4|T5|T6", string.Join("|", rows.Select(r => r.Values[r.Group.GetField("Summary")].ToString())));
        }

        [Fact]
        public void KeepsAnEmptyBracketPairAsTextBeforeATitleMacro()
        {
            var data = new UserTitleDefinitionDataProvider();
            data.AddData("Report Name", "Bid");
            var provider = new UserTitleDefinitionMacroProvider { Expression = "[] - [Report Name]" };

            Assert.Equal("[] - Bid", provider.Format(data));
        }

        [Fact]
        public async Task ReadsNoDataForAGroupWhoseLoaderHasNone()
        {
            Assert.Null(await new NoDataGroupReader().GetData(null));
        }

        [Fact]
        public async Task RefusesATextReportWithNoTextToPrint()
        {
            var error = await Assert.ThrowsAsync<NoDataToPrintException>(() => Read("ProposalText", new Dictionary<string, object>
            {
                ["ProposalSelection"] = SampleData.ProposalId.ToString()
            }));

            Assert.Equal(ReportErrorCode.NoDataToPrint, error.Code);
        }

        [Fact]
        public void RefusesAMissingReportModel()
        {
            using var scope = server.Services.CreateScope();

            var error = Assert.ThrowsAny<ReportException>(() => scope.ServiceProvider.GetRequiredService<IReportModelStore>().Get("Unknown"));

            Assert.Equal(ReportErrorCode.NotFound, error.Code);
            Assert.Equal(ReportErrorSource.Model, error.ErrorSource);
        }

        [Fact]
        public void ListsEachReportModelUnderTheNameItIsFoundBy()
        {
            var store = new DefaultReportModelStore(new DefaultReportModelTypeProvider(new TestAssembly()));

            Assert.Equal("Named", store.GetAll().Single().Name);
            Assert.IsType<NamedModel>(store.Get("Named"));
        }

        [Fact]
        public async Task RefusesToOpenAMissingReport()
        {
            var opened = await server.ViewerJson("openReport", "Unknown Report?ProposalSelection=" + SampleData.ProposalId);

            Assert.False((bool)opened["success"], opened.ToString());
            Assert.Equal("NotFound", (string)opened["result"]["codeText"]);
            Assert.Equal("Definition", (string)opened["result"]["sourceText"]);
        }

        private class NoDataGroupReader : DataGroupReader<string>, IDataLoader
        {
            public NoDataGroupReader() : base(new DataGroup(new DataGroupDescriptor("None", "None"))) { }
            protected override GroupKey CreateKey(string source, IDataContext context) => null;
            protected override DataValue ReadValue(DataField field, string source, IDataReaderContext dataReaderContext, IDataContext context) => DataValue.Undetermined;
            protected override IDataLoader GetDataLoader(IDataContext context) => this;
            Task<object> IDataLoader.GetData(IDataContext context) => Task.FromResult<object>(null);
        }

        [ReportModelName("Named")]
        private class NamedModel : ReportModel
        {
            public NamedModel(string name) : base(name) { }
            protected override DataSourceStructure GetDataStructureCore() => null;
            protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore) => null;
        }

        private class TestAssembly : ITargetAssemblyProvider
        {
            public System.Reflection.Assembly GetTargetAssmebly() => typeof(NamedModel).Assembly;
        }

        private async Task<DataSource> Read(string modelName, Dictionary<string, object> parameters)
        {
            using var scope = server.Services.CreateScope();
            var services = scope.ServiceProvider;
            var model = services.GetRequiredService<IReportModelStore>().Get(modelName);
            var context = services.GetRequiredService<IDataContextCreator>().Create(model, parameters, new Dictionary<string, string>());
            return await services.GetRequiredService<IReportRuntimeDataSourceService>().CreateDataSource(model, context);
        }
    }
}
