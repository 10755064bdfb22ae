/*
 * Byte codes Cost 1 and Sell 2; the default 0 matches neither.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum FeeBaseType : byte
    {
        //--- System constants.
        Cost = 1,
        Sell = 2,
    }
}
