/*
 * Produces ProposalText for a proposal id; it takes no source data.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalTextService
    {
        ProposalText Import(EntityId proposalId);
    }
}
