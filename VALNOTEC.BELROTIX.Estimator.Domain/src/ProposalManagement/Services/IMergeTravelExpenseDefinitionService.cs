/*
 * Declares a synchronous merge of two arrays of travel expense definition sync DTOs into a
 * MergeResultCollection of that DTO type.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMergeTravelExpenseDefinitionService
    {
        MergeResultCollection<TravelExpenseDefinitionSyncDTO> Merge(
            TravelExpenseDefinitionSyncDTO[] left,
            TravelExpenseDefinitionSyncDTO[] right);
    }
}
