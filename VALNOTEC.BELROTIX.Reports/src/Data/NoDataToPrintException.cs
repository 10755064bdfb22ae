/*
 * Exception raised when a report run has no data rows to print, tagged as a NoDataToPrint error
 * from runtime data.
 */
namespace VALNOTEC.BELROTIX.Reports.Data
{
    public class NoDataToPrintException : ReportException
    {
        public NoDataToPrintException() : base(ReportErrorCode.NoDataToPrint, ReportErrorSource.RuntimeData, "No data to print.")
        {
        }
    }
}
