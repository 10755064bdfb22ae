/*
 * Estimate info that adds an ImportFullProposalAliasInfo to the common estimate fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface IImportFullProposalAliasEstimateInfo : IBaseEstimateInfo
    {
        ImportFullProposalAliasInfo Alias { get; }
    }
}
