/*
 * Declares a synchronous merge of two arrays of resource field sync DTOs into a typed
 * MergeResultCollection.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMergeResourceFieldService
    {
        MergeResultCollection<ResourceFieldSyncDTO> Merge(
            ResourceFieldSyncDTO[] left,
            ResourceFieldSyncDTO[] right);
    }
}
