/*
 * Validation exception for a required parameter left without a value, reported under its display
 * name.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    public class ParameterRequiredReportException : ParameterValidationReportException
    {
        public ParameterRequiredReportException(string parameterName) : base(parameterName, "The value cannot be empty.")
        {
        }
    }
}
