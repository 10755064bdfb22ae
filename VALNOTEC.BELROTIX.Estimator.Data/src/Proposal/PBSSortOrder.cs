/*
 * Alphabetic 1 and Numeric 2, so the default 0 matches no member.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum PBSSortOrder : byte
    {
        Alphabetic = 1,
        Numeric = 2
    }
}
