/*
 * Runtime Bool parameter that accepts bool values or strings; it is never considered empty.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;

    public class BoolRuntimeReportParameter : RuntimeReportParameter<bool>
    {
        public BoolRuntimeReportParameter(ReportParameterDefinition definition) : base(definition)
        {
        }

        protected override void SetDefaultValueCore()
        {
            // Uses the definition's default only when it is a bool; otherwise the default is
            // false.
            this.Value = this.GetDefaultValue(false);
        }

        protected override bool CanAssignValue(object value)
        {
            return value is bool || value is string;
        }

        public override bool IsEmptyValueCore()
        {
            return false;
        }

        protected override bool TranslateValue(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }

            // Parses with bool.TryParse, so "true" and "False" are accepted in any letter case.
            // Text such as "yes" throws InvalidCastException.
            if (bool.TryParse(value.ToString(), out var result))
            {
                return result;
            }

            throw new InvalidCastException();
        }
    }
}
