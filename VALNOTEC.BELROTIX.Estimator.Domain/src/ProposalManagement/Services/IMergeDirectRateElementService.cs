/*
 * Declares a synchronous merge of two arrays of direct rate element sync DTOs into a
 * MergeResultCollection of the same DTO type.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMergeDirectRateElementService
    {
        MergeResultCollection<DirectRateElementSyncDTO> Merge(
            DirectRateElementSyncDTO[] left,
            DirectRateElementSyncDTO[] right);
    }
}
