/*
 * Repository contract for SystemEventInfo records, with async lookups by id or activity feed and
 * synchronous single or batch creation; there is no proposal lookup and no base interface.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ISystemEventInfoRepository
    {
        Task<SystemEventInfo> FindByAsync(EntityId id);
        Task<IEnumerable<SystemEventInfo>> FindByActivityAsync(EntityId activityFeed);
        void Create(SystemEventInfo eventInfo);
        void CreateBatch(IEnumerable<SystemEventInfo> eventInfoList);
    }
}
