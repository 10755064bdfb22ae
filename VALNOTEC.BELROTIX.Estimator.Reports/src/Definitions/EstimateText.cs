namespace VALNOTEC.BELROTIX.Estimator.Reports.Definitions
{
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using static VALNOTEC.BELROTIX.Estimator.Reports.Definitions.ReportLayout;

    /// <summary>
    /// Statement of work and basis of estimate texts of a proposal, per breakdown item.
    /// </summary>
    public class EstimateText : BaseReport
    {
        public EstimateText()
        {
            InitializeReport(ReportItemDefinitions.Reports.EstimateTextName, ReportItemDefinitions.Reports.EstimateTextDisplayName);
            this.Tag = this.Name;

            var proposal = DataSource("ProposalText");
            this.ComponentStorage.Add(proposal);
            this.DataSource = proposal;

            this.Bands.Add(Band<ReportHeaderBand>("ReportHeader", null,
                Label(null, 0f, 400f, this.DisplayName),
                Label(null, 400f, 350f, expression: "[ProposalFullName]")));
            this.Bands.Add(Band<PageFooterBand>("PageFooter", null,
                new XRPageInfo { Tag = "PageNumbering", PageInfo = PageInfo.NumberOfTotal, LocationF = new System.Drawing.PointF(650f, 0f), SizeF = new System.Drawing.SizeF(100f, RowHeight) }));

            var texts = new DetailReportBand { Name = "SummaryText", Tag = "DataFilterTarget", DataMember = "SummaryText", Level = 0 };
            var detail = Band<DetailBand>("Detail", null,
                Label("EstimateTextSummaryLabel", 0f, 750f, expression: "[SummaryName] + Iif(Len([SummaryDescription])>0, ' - ' + [SummaryDescription], '')"));
            var sow = Band<SubBand>("SOW", null, Label(null, 25f, 725f, expression: "[SummarySOW]"));
            var boe = Band<SubBand>("BOE", null, Label(null, 25f, 725f, expression: "[SummaryBOE]"));
            detail.SubBands.Add(sow);
            detail.SubBands.Add(boe);
            texts.Bands.Add(detail);
            this.Bands.Add(texts);
        }

        protected override string GetModelName()
        {
            return "ProposalText";
        }
    }
}
