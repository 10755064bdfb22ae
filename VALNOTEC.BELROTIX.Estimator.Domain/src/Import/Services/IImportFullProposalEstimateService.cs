/*
 * Synchronous full-proposal estimate import that takes the proposal id and the
 * ImportedProposalDataResult already produced for that proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalEstimateService
    {
        ImportFullProposalEstimateResult Import(ImportFullProposalEstimateInfo estimate,
            EntityId proposal, ImportedProposalDataResult importedData);
    }
}
