using VALNOTEC.BELROTIX.Reports.Processing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    using DevExpress.XtraReports.UI;

    /// <summary>
    /// Base for processors that find labels by Tag, bind an expression to them and set their text
    /// format.
    /// </summary>
    public abstract class DataFieldReportProcessor : IReportProcessor
    {
        protected abstract string TagName { get; }

        /// <summary>
        /// Fixed order shared by every data field processor.
        /// </summary>
        public int ProcessingOrder { get; } = 18;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            XtraReport report = context.Report;

            // A label with a null Tag throws on ToString.
            foreach (XRLabel label in report.AllControls<XRLabel>())
            {
                if (label.Tag.ToString().IsMatch(this.TagName))
                {
                    // The expression is bound before the format is set; both steps run for each
                    // matching label.
                    this.ProcessExpression(label, report, context);
                    this.FormatField(label, report, context);
                }
            }

            return context.OK();
        }

        protected virtual void ProcessExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            var expr = this.GetExpression(label, report, context);
            // No binding is added when the expression is empty, though the format is still
            // applied.
            if (!expr.IsPresent()) return;

            label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expr));
        }

        protected virtual void FormatField(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            var str = this.GetFormatString(label, report, context);
            label.TextFormatString = str;
        }

        protected virtual string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
            => string.Empty;

        protected virtual string GetFormatString(XRLabel label, XtraReport report, ReportProcessorContext context)
            => string.Empty;
    }

    /// <summary>
    /// Sums a data field per group, optionally blanking groups that hold no rows of that type.
    /// </summary>
    public abstract class SummarizableDataFieldReportProcessor : DataFieldReportProcessor
    {
        protected abstract string DataField { get; }
        protected virtual string DataTypeCountField { get; }

        protected override void ProcessExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            // Labels outside any group band get no summary or binding.
            if (this.GetParentGroupBand(label) is null) return;

            var expr = this.GetExpression(label, report, context);
            if (!expr.IsPresent()) return;

            // The total resets at each group, so it shows the group subtotal.
            var summary = new XRSummary
            {
                Running = SummaryRunning.Group
            };
            label.Summary = summary;

            if (this.DataTypeCountField.IsPresent())
            {
                // Shows blank when the group has no rows of this rate type, so an empty group does
                // not print zero.
                expr = $"Iif(sumSum([{this.DataTypeCountField}])>0, {expr}, '')";
            }
            label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expr));
        }

        /// <summary>
        /// Walks up the parents to the nearest group band, if any.
        /// </summary>
        private GroupBand? GetParentGroupBand(XRLabel label)
        {
            for (XRControl? control = label.Parent; control is not null; control = control.Parent)
            {
                if (control is GroupBand gb) return gb;
            }

            return null;
        }

        protected override string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
            => $"sumSum([{this.DataField}])";
    }

    public abstract class SummarizableNumberDataFieldReportProcessor : SummarizableDataFieldReportProcessor
    {
        protected override string GetFormatString(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            int decimalPlaces = this.GetDecimalPlaces(report);
            // For example, 2 decimals gives {0:n2}, so 1234.5 prints as 1,234.50.
            string format = string.Format("0:n{0}", decimalPlaces); 
            format = "{" + format + "}";
            return format;
        }

        protected int GetDecimalPlaces(XtraReport report)
        {
            // Zero decimals when no parameter name is set or the report lacks that parameter.
            if (!this.DecimalParameterName.IsPresent()) return 0;
            var param = DevExpress.XtraReports.Parameters.ParameterHelper.GetByName(report.Parameters, this.DecimalParameterName);
            if (param is null) return 0;

            // Assumes the parameter holds an int; any other type throws on the cast.
            return (int)param.Value!;
        }

        protected virtual string DecimalParameterName => string.Empty;
    }

    /// <summary>
    /// Cost formatting: c with the currency symbol or n without, using CostDecimalPlaces.
    /// </summary>
    public abstract class CurrencyDataFieldReportProcessor : SummarizableNumberDataFieldReportProcessor
    {
        protected override string GetFormatString(XRLabel label, XtraReport report, ReportProcessorContext context)
        {
            int decimalPlaces = this.GetDecimalPlaces(report);
            var format = this.GetNumberFormat(report);

            // For example, symbol on and 2 decimals gives {0:c2}; symbol off gives {0:n2}.
            var str = string.Format("0:{0}{1}", format, decimalPlaces);
            str = "{" + str + "}";
            return str;
        }

        private string GetNumberFormat(XtraReport report)
        {
            bool printCurrency = this.GetPrintCurrencySymbol(report);

            if (!printCurrency) return "n";
            return "c";
        }

        protected bool GetPrintCurrencySymbol(XtraReport report)
        {
            var param = DevExpress.XtraReports.Parameters.ParameterHelper.GetByName(report.Parameters, this.CurrentySymbolParameterName);
            // No symbol when the report lacks the parameter; a value that is not a bool throws on
            // the cast.
            if (param is null) return false;

            return (bool)param.Value!;
        }

        protected virtual string CurrentySymbolParameterName => "PrintCurrencySymbol";
        protected override string DecimalParameterName => "CostDecimalPlaces";
    }

    public class HoursDataFieldReportProcessor : SummarizableNumberDataFieldReportProcessor
    {
        protected override string DataField => "Hours";
        protected override string DataTypeCountField
            => "ResourceEstimateRateTypeHoursCount";

        protected override string TagName => "Hours";
        protected override string DecimalParameterName => "HoursDecimalPlaces";
    }

    /// <summary>
    /// Average heads equals summed Hours divided by summed AccountingHours, per group.
    /// </summary>
    public class EquivalentHeadsDataFieldReportProcessor : SummarizableNumberDataFieldReportProcessor
    {
        protected override string DataField => "Hours";
        /// <summary>
        /// Groups whose AccountingHours sum is not above zero show blank, which also avoids
        /// division by zero.
        /// </summary>
        protected override string DataTypeCountField => "AccountingHours";

        protected override string TagName => "AverageEquivalentHeads";
        protected override string DecimalParameterName => "EquivalentHeadsDecimalPlaces";

        protected override string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
            => $"sumSum([{this.DataField}])/sumSum([AccountingHours])";
    }

    /// <summary>
    /// There is no decimal parameter, so units always format with zero decimals.
    /// </summary>
    public class UnitsDataFieldReportProcessor : SummarizableNumberDataFieldReportProcessor
    {
        protected override string DataField => "Units";
        protected override string DataTypeCountField
            => "ResourceEstimateRateTypeUnitsCount";

        protected override string TagName => "Units";
    }

    public class CostDataFieldReportProcessor : CurrencyDataFieldReportProcessor
    {
        protected override string DataField => "Cost";
        protected override string DataTypeCountField
            => "ResourceEstimateRateTypeCostCount";

        protected override string TagName => "Cost";
    }

    /// <summary>
    /// Applies only the cost format; the empty expression means no summary or binding is added.
    /// </summary>
    public class CostFormatDataFieldReportProcessor : CurrencyDataFieldReportProcessor
    {
        protected override string DataField => string.Empty;

        protected override string DataTypeCountField => string.Empty;

        protected override string GetExpression(XRLabel label, XtraReport report, ReportProcessorContext context)
            => string.Empty;

        protected override string TagName => "CostFormat";
    }

    public class DirectCostDataFieldReportProcessor : CurrencyDataFieldReportProcessor
    {
        protected override string DataField => "DirectCost";
        protected override string TagName => "DirectCost";

        /// <summary>
        /// Direct cost and total price are never blanked by a rate-type count.
        /// </summary>
        protected override string DataTypeCountField => string.Empty;
    }

    public class TotalPriceDataFieldReportProcessor : CurrencyDataFieldReportProcessor
    {
        protected override string DataField => "TotalPrice";
        protected override string TagName => "TotalPrice";

        protected override string DataTypeCountField => string.Empty;
    }
}
