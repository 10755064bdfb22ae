/*
 * Repository contract for TaskEventInfo records: async lookups by id, activity feed or proposal,
 * and synchronous single or batch creation with no update or delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ITaskEventInfoRepository : IRepository
    {
        Task<TaskEventInfo> FindByAsync(EntityId id);
        Task<IEnumerable<TaskEventInfo>> FindByActivityAsync(EntityId activityFeed);
        void Create(TaskEventInfo eventInfo);
        void CreateBatch(IEnumerable<TaskEventInfo> eventInfoList);
        Task<IEnumerable<TaskEventInfo>> FindByProposalAsync(EntityId proposalId);
    }
}
