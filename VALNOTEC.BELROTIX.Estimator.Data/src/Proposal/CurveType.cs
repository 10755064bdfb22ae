/*
 * Two byte codes, System 1 and User 2; the default 0 is unnamed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum CurveType : byte
    {
        //--- System constants.
        System = 1,
        User = 2,
    }
}
