/*
 * Runtime integer parameter with an overridable inclusive range, plus the validation exception
 * raised when a value falls outside it.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;
    public class RangeException : ParameterValidationReportException
    {
        public RangeException(string paramaterName, int min, int max)
            : base(paramaterName, $"Enter a whole number between {min} and {max}.")
        {
        }
    }

    public class IntRuntimeReportParameter : RuntimeReportParameter<int>
    {
        public IntRuntimeReportParameter(ReportParameterDefinition definition) : base(definition)
        {
        }

        protected override void SetDefaultValueCore()
        {
            // Defaults are assigned straight to Value, which skips ValidateValue, so a default
            // outside a narrowed range is accepted.
            this.Value = this.GetDefaultValue(0);
        }

        protected override bool CanAssignValue(object value)
        {
            // Only int or string values pass; a long or a double handed to SetValue is ignored and
            // the current value stays.
            return value is int || value is string;
        }

        protected override void ValidateValue(int value)
        {
            // Both bounds are inclusive. With the default limits no int can fail, so range errors
            // only arise in subclasses that override MinValue or MaxValue.
            if (value < this.MinValue || value > this.MaxValue)
            {
                throw new RangeException(this.Definition.DisplayName, this.MinValue, this.MaxValue);
            }
        }

        protected override int TranslateValue(object value)
        {
            if (value is int)
            {
                return (int)value;
            }

            // Strings go through int.TryParse, so "12.5" or a number beyond the int range throws
            // InvalidCastException rather than RangeException.
            if (int.TryParse(value.ToString(), out var result))
            {
                return result;
            }

            throw new InvalidCastException();
        }

        protected virtual int MinValue => int.MinValue;
        protected virtual int MaxValue => int.MaxValue;

        public override bool IsEmptyValueCore()
        {
            return false;
        }
    }
}
