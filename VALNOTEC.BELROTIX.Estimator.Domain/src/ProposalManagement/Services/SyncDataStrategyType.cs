/*
 * Three int-backed strategy choices; the default zero value is All.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public enum SyncDataStrategyType
    {
        All = 0,
        DRT = 1,
        TRT = 2
    }
}
