/*
 * Defines three processors for cost labels. DisclosureCostDataFieldReportProcessor reads the
 * "DisclosureFormat" level before it delegates to the currency base, so any use of
 * DataTypeCountField inside that call sees the current level. The travel subclass always drops the
 * count field and divides the summed cost by the average trip count.
 * TravelExpenseRateDataFieldReportProcessor attaches a BeforePrint handler that picks the decimal
 * places for each row from TravelExpenseType.
 */
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Processing;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    public class DisclosureCostDataFieldReportProcessor : CurrencyDataFieldReportProcessor
    {
        /// <summary>
        /// This is instance state. It holds the enum's default value until a "DisclosureFormat"
        /// parameter is read. If a later report has no such parameter, the level from an earlier
        /// call on the same instance stays in place.
        /// </summary>
        protected DisclosureFormatLevel level;

        protected override void ProcessExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            var parameter = ParameterHelper.GetByName(report.Parameters, "DisclosureFormat");
            if (parameter != null)
            {
                level = (DisclosureFormatLevel)int.Parse(parameter.Value.ToString());
            }
            base.ProcessExpression(label, report, context);
        }

        protected override string DataField => "DisclosureCost";

        protected override string TagName => "DisclosureCost";

        /// <summary>
        /// The base count field is used only at the Cost level. Every other level turns it off with
        /// an empty string.
        /// </summary>
        protected override string DataTypeCountField => level == DisclosureFormatLevel.Cost ? base.DataTypeCountField : string.Empty;
    }

    public class TravelDisclosureCostDataFieldReportProcessor : DisclosureCostDataFieldReportProcessor
    {
        protected override string DataTypeCountField => string.Empty;

        protected override string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            // For example, a summed cost of 1200 with an average of 3 trips gives 400 per trip.
            return $"sumSum([{DataField}])/sumAvg([TravelEstimateTrips])";
        }

        protected override string TagName => "TravelDisclosureCost";
    }
    public class TravelExpenseRateDataFieldReportProcessor : IReportProcessor
    {
        public int ProcessingOrder => 18;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            var labels = context.Report.AllControls<XRLabel>().Where(f => f.Tag.ToString().IsMatch("TravelExpenseRate"));
            if (!labels.Any())
            {
                return context.OK();
            }

            foreach (var label in labels)
            {
                // Formatting is deferred to print time because TravelExpenseType changes from row
                // to row.
                label.BeforePrint += TravelExpenseRate_BeforePrint;
            }

            return context.OK();
        }

        private void TravelExpenseRate_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            var label = sender as XRLabel;
            if (label == null)
            {
                return;
            }

            var travelExpenseType = label.Report.GetCurrentColumnValue<int>("TravelExpenseType");
            // Type 4 gets four decimal places and every other type gets two.
            var decimalPlaces = travelExpenseType == 4 ? 4 : 2;
            // The interpolated string produces a pattern such as {0:n4}. Under that pattern, 12.5
            // prints as 12.5000 with the current culture's separators.
            label.Text = string.Format($"{{0:n{decimalPlaces}}}", label.Value);
        }
    }
}
