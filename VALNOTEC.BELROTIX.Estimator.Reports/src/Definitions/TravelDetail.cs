namespace VALNOTEC.BELROTIX.Estimator.Reports.Definitions
{
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using static VALNOTEC.BELROTIX.Estimator.Reports.Definitions.ReportLayout;

    /// <summary>
    /// Travel estimates of a proposal grouped by the task grouping and the travel, with each
    /// expense's quantity, rate and cost.
    /// </summary>
    public class TravelDetail : BaseReport
    {
        public TravelDetail()
        {
            InitializeReport(ReportItemDefinitions.Reports.TravelDetailName, ReportItemDefinitions.Reports.TravelDetailDisplayName);
            this.Tag = this.Name;

            var proposal = DataSource("ProposalTravel");
            this.ComponentStorage.Add(proposal);
            this.ComponentStorage.Add(DataSource("TaskCustomFields"));
            this.ComponentStorage.Add(DataSource("DisclosureCostList"));
            this.DataSource = proposal;

            this.Bands.Add(Band<ReportHeaderBand>("ReportHeader", null,
                Label(null, 0f, 400f, this.DisplayName),
                Label(null, 400f, 350f, expression: "[ProposalFullName]"),
                Label(null, 0f, 400f, expression: "[ProposalTraveTravelRateTable]")));
            this.Bands.Add(Band<PageFooterBand>("PageFooter", null,
                new XRPageInfo { Tag = "PageNumbering", PageInfo = PageInfo.NumberOfTotal, LocationF = new System.Drawing.PointF(650f, 0f), SizeF = new System.Drawing.SizeF(100f, RowHeight) }));

            var estimates = new DetailReportBand { Name = "TravelEstimateData", Tag = "DataFilterTarget", DataMember = "TravelEstimateData", Level = 0 };
            var taskGroup = Band<GroupHeaderBand>("TaskGroupingHeader", "TaskGrouping",
                Label("TaskGroupingLabel", 0f, 500f, expression: "[SummaryName]"));
            taskGroup.Level = 1;
            taskGroup.GroupFields.Add(new GroupField("Summary", XRColumnSortOrder.Ascending));
            var travelGroup = Band<GroupHeaderBand>("TravelHeader", null,
                Label(null, 25f, 475f, expression: "[TravelName] + ' - ' + [TravelDestinationName]"));
            travelGroup.Level = 0;
            travelGroup.GroupFields.Add(new GroupField("TravelName", XRColumnSortOrder.Ascending));
            var detail = Band<DetailBand>("Detail", null,
                Label(null, 50f, 250f, expression: "[TravelExpenseName]"),
                Label(null, 300f, 100f, expression: "[TravelExpenseQty]"),
                Label("TravelExpenseRate", 400f, 120f, expression: "[TravelExpenseRate]"),
                Label("CostFormat", 520f, 115f, expression: "[Cost]"));
            var taskTotal = Band<GroupFooterBand>("TaskGroupingTotal", "TaskGroupingTotal",
                Label(null, 0f, 400f, "Total"),
                Label("TravelDisclosureCost", 400f, 120f),
                Label("DirectCost", 520f, 115f),
                Label("TotalPrice", 635f, 115f));
            taskTotal.Level = 1;
            estimates.Bands.Add(taskGroup);
            estimates.Bands.Add(travelGroup);
            estimates.Bands.Add(detail);
            estimates.Bands.Add(taskTotal);
            this.Bands.Add(estimates);
        }

        protected override string GetModelName()
        {
            return "ProposalTravel";
        }
    }
}
