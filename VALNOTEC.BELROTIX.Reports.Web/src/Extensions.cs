/*
 * Helpers for the web endpoints: reading the URL-encoded "arg" request value, and turning any
 * exception into a failed JSON response.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.Native.ClientControls.DataContracts;


namespace VALNOTEC.BELROTIX.Reports.Web
{
    public static class Extensions
    {
        public static string GetReportRequest(this NameValueCollection source)
        {
            // A missing "arg" gives null, not an empty string. Callers such as
            // ReportWebHookContext.GetReportRequest treat null as meaning there is no request.
            var encodedArg = source["arg"];
            if (encodedArg == null)
            {
                return null;
            }

            // Percent-escapes are decoded here, for example "a%20b" becomes "a b".
            return Uri.UnescapeDataString(encodedArg);
        }

        public static HttpActionResultBase CreateResult(this Exception exception)
        {
            // The exception is wrapped as a GenericException from the Web source. Its info becomes
            // both the Result and, through ErrorMessage, the Error text, and the response has
            // status 400.
            var info = exception.GetReportException(ReportErrorCode.GenericException, ReportErrorSource.Web).GetInfo();
            return new JsonHttpActionResult<ReportExceptionInfo>(new JsonResultWrapper<ReportExceptionInfo>()
            {
                Success = false,
                Error = info.ErrorMessage,
                Result = info
            }, HttpStatusCode.BadRequest);
        }
    }
}
