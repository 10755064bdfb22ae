/*
 * Byte values Year 2 and Month 4; Monthly is an alias with the same value as Month.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum Timescale : byte
    {
        //--- System constants.
        Year                = 2,
        Month               = 4,
        Monthly             = Month,
    }
}
