/*
 * Report error thrown by WebApiClient.Get on a 401 or 403 response; it carries a fixed message.
 */
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public class UnauthorizeException : ReportException
    {
        public UnauthorizeException() : base(ReportErrorCode.FailLogin,ReportErrorSource.DataSource,
            "You are not authorized to access reports.")
        {

        }
    }
}
