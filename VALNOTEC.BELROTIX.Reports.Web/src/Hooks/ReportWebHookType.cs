/*
 * Separates hooks for the document viewer from hooks for the report designer.
 */
namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public enum ReportWebHookType
    {
        WebDocumentViewer, ReportDesigner
    }
}
