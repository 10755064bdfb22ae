namespace VALNOTEC.BELROTIX.Estimator.Reports.Definitions
{
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using static VALNOTEC.BELROTIX.Estimator.Reports.Definitions.ReportLayout;

    /// <summary>
    /// Resource estimates of a proposal grouped by the task grouping and the resource grouping,
    /// with hours, units, cost, direct cost and total price per group.
    /// </summary>
    public class BidCostWorksheet : BaseReport
    {
        public BidCostWorksheet()
        {
            InitializeReport(ReportItemDefinitions.Reports.BidCostWorksheetName, ReportItemDefinitions.Reports.BidCostWorksheetDisplayName);
            this.Tag = this.Name;

            var proposal = DataSource("Proposal");
            this.ComponentStorage.Add(proposal);
            this.ComponentStorage.Add(DataSource("TaskCustomFields"));
            this.ComponentStorage.Add(DataSource("ResourceFieldList"));
            this.ComponentStorage.Add(DataSource("DisclosureCostList"));
            this.DataSource = proposal;

            this.Bands.Add(Band<ReportHeaderBand>("ReportHeader", null,
                Label(null, 0f, 400f, this.DisplayName),
                Label(null, 400f, 350f, expression: "[ProposalFullName]")));
            this.Bands.Add(Band<PageHeaderBand>("PageHeader", null,
                Label("POP", 0f, 500f),
                Label("DisclosureCostLabel", 500f, 250f)));
            this.Bands.Add(Band<PageFooterBand>("PageFooter", null,
                new XRPageInfo { Tag = "PageNumbering", PageInfo = PageInfo.NumberOfTotal, LocationF = new System.Drawing.PointF(650f, 0f), SizeF = new System.Drawing.SizeF(100f, RowHeight) }));

            var estimates = new DetailReportBand { Name = "EstimateData", Tag = "DataFilterTarget", DataMember = "EstimateData", Level = 0 };
            var taskGroup = Band<GroupHeaderBand>("TaskGroupingHeader", "TaskGrouping",
                Label("TaskGroupingLabel", 0f, 500f, expression: "[SummaryName]"));
            taskGroup.Level = 1;
            taskGroup.GroupFields.Add(new GroupField("Summary", XRColumnSortOrder.Ascending));
            var resourceGroup = Band<GroupHeaderBand>("ResourceGroupingHeader", "ResourceGrouping",
                Label("ResourceGroupingLabel", 25f, 175f, expression: "[ResourceName]"),
                Label("Hours", 200f, 100f),
                Label("Units", 300f, 100f),
                Label("DisclosureCost", 400f, 120f),
                Label("DirectCost", 520f, 115f),
                Label("TotalPrice", 635f, 115f));
            resourceGroup.Level = 0;
            resourceGroup.GroupFields.Add(new GroupField("ResourceName", XRColumnSortOrder.Ascending));
            var resourceTotal = Band<GroupFooterBand>("ResourceGroupingTotal", "ResourceGroupingTotal",
                Label("ResourceGroupingTotalLabel", 25f, 175f),
                Label("Hours", 200f, 100f),
                Label("Units", 300f, 100f),
                Label("DisclosureCost", 400f, 120f),
                Label("DirectCost", 520f, 115f),
                Label("TotalPrice", 635f, 115f));
            resourceTotal.Level = 0;
            var taskTotal = Band<GroupFooterBand>("TaskGroupingTotal", "TaskGroupingTotal",
                Label(null, 0f, 200f, "Total"),
                Label("Hours", 200f, 100f),
                Label("Units", 300f, 100f),
                Label("DisclosureCost", 400f, 120f),
                Label("DirectCost", 520f, 115f),
                Label("TotalPrice", 635f, 115f));
            taskTotal.Level = 1;
            estimates.Bands.Add(taskGroup);
            estimates.Bands.Add(resourceGroup);
            estimates.Bands.Add(Band<DetailBand>("Detail", null));
            estimates.Bands.Add(resourceTotal);
            estimates.Bands.Add(taskTotal);
            this.Bands.Add(estimates);
        }

        protected override string GetModelName()
        {
            return "Proposal";
        }
    }
}
