/*
 * Defines two label processors on DataFieldReportProcessor that share the GetDateFormat extension.
 * "Date" labels take their format string from the proposal's date type. "POP" labels get an
 * expression that prints the effective start and end dates with that same pattern. GetDateFormat
 * reads ProposalDateType from the first runtime data row. Day-based types give MM/dd/yyyy and
 * month-based types give MM/yyyy. Missing data, a missing field, an empty value or any other type
 * gives an empty string.
 */
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Reports.Processing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    public class DateFieldReportProcessor : DataFieldReportProcessor
    {
        protected override string TagName => "Date";

        protected override string GetFormatString(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            return report.GetDateFormat();
        }
    }

    public class PeriodOfPerformanceFieldReportProcessor : DataFieldReportProcessor
    {
        protected override string TagName => "POP";

        protected override string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            string dateFormat = report.GetDateFormat();
            // The same pattern is applied to both dates. For a day-based proposal, the label reads
            // the start date, a dash, then the end date, each as MM/dd/yyyy.
            return $"'Period of Perfomance:' + FormatString('{dateFormat}', [ProposalEffectiveStartDate]) + ' - ' + FormatString('{dateFormat}', [ProposalEffectiveEndDate])";
        }

        /// <summary>
        /// Left empty, so the base class's field formatting is not applied to the composed period
        /// text.
        /// </summary>
        protected override void FormatField(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
        }
    }

    public static class DataUtils
    {
        public static string GetDateFormat(this XtraReport report)
        {
            var data = report.GetRunTimeData();
            if (data == null)
            {
                return string.Empty;
            }

            // Only the first row is read, so one date type governs the whole report.
            var groupData = data.Data[0];
            var dateField = groupData.Group.GetField("ProposalDateType");
            if (dateField != null)
            {
                var dateType = groupData.Values[dateField];
                if (dateType.IsValue())
                {
                    var dateTypeValue = dateType.ToInt();
                    if (VALNOTEC.BELROTIX.Estimator.Reports.Data.DataUtils.IsDateTypeDays(dateTypeValue))
                    {
                        return "{0:MM/dd/yyyy}";
                    }
                    else if (VALNOTEC.BELROTIX.Estimator.Reports.Data.DataUtils.IsDateTypeMonths(dateTypeValue))
                    {
                        return "{0:MM/yyyy}";
                    }
                }
            }

            return string.Empty;
        }
    }
}
