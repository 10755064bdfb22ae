/*
 * Task 1 or PBS 2; the default 0 names neither.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TaskCustomFieldTextLink : byte
    {
        Task = 1,
        PBS = 2
    }
}
