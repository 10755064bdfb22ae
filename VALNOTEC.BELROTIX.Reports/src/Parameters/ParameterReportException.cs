/*
 * Parameter-sourced report exceptions; the validation variant puts the parameter's name in front
 * of the message, as in "Parameter <name>: <message>".
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters
{

    public class ParameterReportException : ReportException
    {
        public ParameterReportException(ReportErrorCode code, string message)
            : base(code, ReportErrorSource.Parameter, message)
        {
        }
    }

    public class ParameterValidationReportException : ParameterReportException
    {
        public ParameterValidationReportException(string parameterName, string errorMessage) :
            base(ReportErrorCode.ParameterValidation, $"Parameter {parameterName}: {errorMessage}")
        {
        }
    }
}
