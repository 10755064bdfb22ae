/*
 * Runtime text parameter that accepts any value and stores it as a string through ToString.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{

    public class TextRuntimeReportParameter : RuntimeReportParameter<string>
    {
        public TextRuntimeReportParameter(ReportParameterDefinition definition) : base(definition)
        {
        }

        protected override void SetDefaultValueCore()
        {
            // Defaults to an empty string, which counts as empty for the required check, when the
            // definition has no string default.
            this.Value = this.GetDefaultValue(string.Empty);
        }

        protected override bool CanAssignValue(object value)
        {
            return true;
        }

        protected override string TranslateValue(object value)
        {
            if (value == null)
            {
                // Null stays null instead of becoming an empty string.
                return null;
            }

            return value.ToString();
        }

        public override bool IsEmptyValueCore()
        {
            // Emptiness follows the IsPresent string extension applied to the current value.
            return !this.Value.IsPresent();
        }
    }
}
