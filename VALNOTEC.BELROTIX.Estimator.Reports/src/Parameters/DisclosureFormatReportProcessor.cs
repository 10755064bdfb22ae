/*
 * For each label tagged "DisclosureCostLabel", replaces the bindings with one Text binding, set at
 * BeforePrint, whose caption follows the "DisclosureFormat" parameter. It runs at processing order
 * 99, and reports without that parameter pass through unchanged. The Cost and DirectCost levels
 * get fixed captions. Any other level is looked up in the parameter's runtime data, first narrowed
 * to the proposal chosen in "ProposalSelection". A missing source, row or name field, or a name
 * that is not text, gives an empty expression string.
 */
using DevExpress.Data;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Processing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    public class DisclosureFormatReportProcessor : IReportProcessor
    {
        public int ProcessingOrder => 99;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            var report = context.Report;
            var parameter = ParameterHelper.GetByName(report.Parameters, "DisclosureFormat");
            if (parameter == null)
            {
                return context.OK();
            }

            var expression = this.GetExpression(parameter, report);
            foreach (var control in report.AllControls<XRLabel>())
            {
                if (control.Tag.ToString().IsMatch("DisclosureCostLabel"))
                {
                    // Bindings are cleared first, so the layout's own Text binding cannot compete
                    // with the caption added next.
                    control.ExpressionBindings.Clear();
                    control.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
                }
            }

            return context.OK();
        }

        private string GetExpression(IParameter parameter, XtraReport report)
        {
            // parameter.Value must print as an integer. Any other text makes int.Parse throw, and
            // this method has no handler for that.
            var level = (DisclosureFormatLevel)int.Parse(parameter.Value.ToString());
            if (level == DisclosureFormatLevel.Cost)
            {
                return "'Cost'";
            }
            else if (level == DisclosureFormatLevel.DirectCost)
            {
                return "'Direct Cost'";
            }

            var data = VALNOTEC.BELROTIX.Estimator.Reports.DataUtils.GetRunTimeData(parameter);
            if (data == null)
            {
                return string.Empty;
            }
            var proposalIdField = data.Data.Group.GetField("DisclosureCostProposalId");
            // There is no null check here. Any level other than Cost or DirectCost therefore needs
            // a "ProposalSelection" parameter on the report.
            var selectedProposalId = ParameterHelper.GetByName(report.Parameters, "ProposalSelection").Value.ToString();
            var disclosureCostLevelField = data.Data.Group.GetField("DisclosureCostLevel");
            // Rows are filtered to the selected proposal first, and then the row whose
            // DisclosureCostLevel equals the chosen level is taken. A level with no row in that
            // proposal gives null.
            var lookup = data.Data.FilterBy(proposalIdField, selectedProposalId).GetBy(disclosureCostLevelField, (int)level);
            if (lookup == null)
            {
                return string.Empty;
            }

            var disclosureCostNameField = data.Data.Group.GetField("DisclosureCostName");
            if (disclosureCostNameField == null)
            {
                return string.Empty;
            }
            var disclosureCostNameValue = lookup.Values[disclosureCostNameField];
            if (disclosureCostNameValue.Type != DataValueType.Text)
            {
                return string.Empty;
            }

            // Single quotes are doubled so that the name stays one string literal in the
            // expression. For example, Owner's Cost becomes 'Owner''s Cost'.
            return $"'{disclosureCostNameValue.ToText()?.Replace("'", "''")}'";
        }
    }
}
