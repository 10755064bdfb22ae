/*
 * Alphabetic 0 and Numeric 1, a zero-based pair of sort codes.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TaskCustomFieldSortOrder : byte
    {
        Alphabetic = 0,
        Numeric = 1
    }
}
