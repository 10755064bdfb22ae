/*
 * Looks up the registered hook for a hook type and action name.
 */
namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public interface IReportWebHookStore
    {
        IReportWebHook GetHook(ReportWebHookType type, string actionName);
    }
}
