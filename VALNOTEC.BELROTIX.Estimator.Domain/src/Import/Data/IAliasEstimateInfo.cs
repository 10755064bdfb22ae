/*
 * Estimate info that adds an AliasInfo to the common estimate fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface IAliasEstimateInfo : IBaseEstimateInfo
    {
        AliasInfo Alias { get; }
    }
}
