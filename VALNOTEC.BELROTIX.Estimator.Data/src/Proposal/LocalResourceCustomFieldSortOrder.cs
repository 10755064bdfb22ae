/*
 * Alphabetic 0 and Numeric 1; unlike PBSSortOrder, numbering starts at zero.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum LocalResourceCustomFieldSortOrder : byte
    {
        Alphabetic = 0,
        Numeric = 1
    }
}
