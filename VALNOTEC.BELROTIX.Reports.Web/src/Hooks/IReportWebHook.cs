using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    /// <summary>
    /// Per action name can be two handlers:
    /// - with input parameter, which has good faster but typed at compile-time
    /// - w/o input parameter, it slower but doesn't contain direct reference custom type
    /// </summary>
    public interface IReportWebHook
    {
        /// <summary>
        /// Together with ActionName, this is the key a hook is registered under.
        /// </summary>
        ReportWebHookType Type { get; }

        string ActionName { get; }

        Task Process(ReportWebHookContext context);
    }
}
