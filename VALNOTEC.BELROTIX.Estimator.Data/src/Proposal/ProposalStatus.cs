/*
 * Byte-backed proposal states numbered 0 to 4, with New as the default.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum ProposalStatus : byte
    {
        New            = 0,
        Estimating     = 1,
        Submitted      = 2,
        Cancelled      = 3,
        OnHold         = 4,
    }
}
