/*
 * Repository contract for ProposalEventInfo records: async lookups by id, activity feed or
 * proposal, plus synchronous creation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalEventInfoRepository : IRepository
    {
        Task<ProposalEventInfo> FindByAsync(EntityId id);
        Task<IEnumerable<ProposalEventInfo>> FindByActivityAsync(EntityId activityFeed);
        void Create(ProposalEventInfo eventInfo);
        /// <summary>
        /// Adds a sequence of records in one call; it declares no update or delete.
        /// </summary>
        void CreateBatch(IEnumerable<ProposalEventInfo> eventInfoList);
        Task<IEnumerable<ProposalEventInfo>> FindByProposalAsync(EntityId proposalId);
    }
}
