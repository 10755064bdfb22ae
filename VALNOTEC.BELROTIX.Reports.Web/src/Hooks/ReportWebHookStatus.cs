/*
 * Bit flags: Handled (4) combines with Success (1) or Fail (2), giving 5 and 6.
 */
namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public enum ReportWebHookStatus : byte
    {
        Open = 0,
        Success = 1,
        Fail = 2,
        Handled = 0b0100,
        SuccessHandled = Success | Handled,
        FailHandled = Fail | Handled
    }
}
