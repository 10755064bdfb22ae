/*
 * Runs the hook matching a hook type and request fields, and returns the context it used.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public interface IReportWebHookService
    {
        Task<ReportWebHookContext> ProcessHook(ReportWebHookType type, NameValueCollection request);
    }
}
