/*
 * Rewrites every label tagged "EstimateTextSummaryLabel" to show a prefix, then ": " and
 * SummaryName, then " - " and SummaryDescription when the description is non-empty. It runs at
 * order 100. The prefix comes from the first runtime data row. When ProposalTextLink matches
 * "PBS", ProposalPBSLabel is used; otherwise ProposalTaskLabel is used. If the data, any of the
 * three fields, the link value or the chosen label value is missing, every label keeps its
 * existing bindings.
 */
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Reports.Processing;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    public class EstimateTextSummaryLabelReportProcessor : IReportProcessor
    {
        public int ProcessingOrder => 100;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            var report = context.Report;
            var labels = report.AllControls<XRLabel>().Where(f => f.Tag.ToString().IsMatch("EstimateTextSummaryLabel"));
            if (!labels.Any())
            {
                return context.OK();
            }

            var runtimeData = report.GetRunTimeData();
            if (runtimeData == null || runtimeData.IsEmpty)
            {
                return context.OK();
            }

            var linkField = runtimeData.Data.Group.GetField("ProposalTextLink");
            if (linkField == null)
            {
                return context.OK();
            }

            var subTaskField = runtimeData.Data.Group.GetField("ProposalPBSLabel");
            if (subTaskField == null)
            {
                return context.OK();
            }

            var taskField = runtimeData.Data.Group.GetField("ProposalTaskLabel");
            if (taskField == null)
            {
                return context.OK();
            }

            var groupData = runtimeData.Data[0];
            var link = groupData.Values[linkField];
            if (!link.IsValue())
            {
                return context.OK();
            }

            // For example, a link of "PBS" takes the PBS label, and any other link value takes the
            // task label.
            var label = link.ToText().IsMatch("PBS") ? groupData.Values[subTaskField] : groupData.Values[taskField];
            if (!label.IsValue())
            {
                return context.OK();
            }

            // Quotes are doubled so the prefix stays one string literal inside the expression.
            var labelText = label.ToText()?.Replace("'", "''");
            foreach (var label1 in labels)
            {
                var control = (XRControl)label1;
                control.ExpressionBindings.Clear();
                // Iif adds the dash part only when the description has length. For example, prefix
                // Task, name Design and an empty description print "Task: Design".
                var expression = $"'{labelText}' + ': ' + [SummaryName] + Iif(Len([SummaryDescription])>0, ' - ' + [SummaryDescription],'')";
                control.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
            }

            return context.OK();
        }
    }
}
