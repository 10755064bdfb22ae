/*
 * Alphabetic 1 and Numeric 2, so the default 0 is unnamed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TaskIdSortOrder : byte
    {
        Alphabetic = 1,
        Numeric = 2
    }
}
