/*
 * Declares a synchronous merge of two arrays of travel rate element sync DTOs into a typed
 * MergeResultCollection.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMergeTravelRateDestinationService
    {
        MergeResultCollection<TravelRateElementSyncDTO> Merge(
            TravelRateElementSyncDTO[] left,
            TravelRateElementSyncDTO[] right);
    }
}
