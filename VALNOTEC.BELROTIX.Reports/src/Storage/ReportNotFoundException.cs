
/*
 * Report definition not-found exception. Its message shows the report URL when IsPresent accepts
 * it, and the report ID otherwise.
 */
namespace VALNOTEC.BELROTIX.Reports.Storage
{
    public class ReportNotFoundException : ReportException
    {
        public ReportNotFoundException(string reportUrl) : this(reportUrl, reportUrl)
        {
        }

        public ReportNotFoundException(string reportId, string reportUrl) :
            base(ReportErrorCode.NotFound, ReportErrorSource.Definition, $"Report {(StringUtils.IsPresent(reportUrl) ? reportUrl : reportId)} not found.")
        {
        }
    }
}
