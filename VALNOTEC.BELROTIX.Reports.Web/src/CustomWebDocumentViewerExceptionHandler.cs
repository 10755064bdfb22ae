/*
 * Lets the document viewer show a ReportException's own message to the client. Every other
 * exception gets the base handler's default message.
 */
using DevExpress.XtraReports.Web.ClientControls;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using System;

namespace VALNOTEC.BELROTIX.Reports.Web
{
    public class CustomWebDocumentViewerExceptionHandler : WebDocumentViewerExceptionHandler
    {
        public CustomWebDocumentViewerExceptionHandler() : base()
        {

        }

        public override string GetUnknownExceptionMessage(Exception ex)
        {
            if (ex is ReportException reportException)
            {
                return reportException.Message;
            }
            return base.GetUnknownExceptionMessage(ex);
        }
    }
}
