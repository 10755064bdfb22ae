/*
 * Repository contract for ProposalBreakdownStructureEventInfo records, with async lookups by id,
 * activity feed or proposal; it declares no update or delete members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalBreakdownStructureEventInfoRepository : IRepository
    {
        Task<ProposalBreakdownStructureEventInfo> FindByAsync(EntityId id);
        Task<IEnumerable<ProposalBreakdownStructureEventInfo>> FindByActivityAsync(EntityId activityFeed);
        void Create(ProposalBreakdownStructureEventInfo eventInfo);
        /// <summary>
        /// Takes a whole sequence of records in one call, where Create takes one.
        /// </summary>
        void CreateBatch(IEnumerable<ProposalBreakdownStructureEventInfo> eventInfoList);
        Task<IEnumerable<ProposalBreakdownStructureEventInfo>> FindByProposalAsync(EntityId proposalId);
    }
}
