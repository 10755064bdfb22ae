
/*
 * Exception raised when no report model can be found or created under the requested name.
 */
namespace VALNOTEC.BELROTIX.Reports.Model
{
    public class ReportModelNotFoundException : ReportException
    {
        public ReportModelNotFoundException(string modelName) :
            base(ReportErrorCode.NotFound, ReportErrorSource.Model, $"Report Model {modelName} not found.")
        {
        }
    }
}
