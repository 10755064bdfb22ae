/*
 * Disabled 0, the default, or a link to PBS 1 or Task 2.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Workflow
{
    public enum WorkflowLinkType : byte
    {
        Disabled = 0,
        PBS = 1,
        Task = 2
    }
}
