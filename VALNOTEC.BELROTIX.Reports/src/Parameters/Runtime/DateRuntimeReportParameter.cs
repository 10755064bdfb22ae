/*
 * Runtime parameter holding an optional date. It accepts null, DateTime or a string, and counts as
 * empty when no date is held.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;

    public class DateRuntimeReportParameter : RuntimeReportParameter<DateTime?>
    {
        public DateRuntimeReportParameter(ReportParameterDefinition definition) : base(definition)
        {
        }

        protected override void SetDefaultValueCore()
        {
            this.Value = this.GetDefaultValue<DateTime?>(null);
        }

        protected override DateTime? TranslateValue(object value)
        {
            // A null value clears the date, which makes the parameter empty and fails a required
            // check.
            if (value == null)
            {
                return null;
            }

            if (value is DateTime)
            {
                return (DateTime)value;
            }

            if (value is DateTime?)
            {
                return (DateTime?)value;
            }

            // Strings are parsed with DateTime.TryParse under the current culture; unparsable text
            // throws InvalidCastException.
            if (DateTime.TryParse(value.ToString(), out var result))
            {
                return result;
            }

            throw new InvalidCastException();
        }

        protected override bool CanAssignValue(object value)
        {
            return value == null || value is DateTime || value is DateTime? || value is string;
        }

        public override bool IsEmptyValueCore()
        {
            return !this.Value.HasValue;
        }
    }
}
