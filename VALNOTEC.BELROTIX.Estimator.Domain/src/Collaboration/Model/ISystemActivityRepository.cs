/*
 * Contract for the system activity feed, which is reached without any id argument. It can return
 * the feed's id, the feed itself or its followers, and save the feed; unlike the other
 * repositories here, it extends no IRepository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ISystemActivityRepository
    {
        Task<EntityId> GetSystemFeedIdAsync();
        Task<SystemActivityFeed> GetSystemFeedAsync();
        Task<IEnumerable<Follower>> GetSystemFeedFollowersAsync(SystemActivityFeed feed);
        void Update(SystemActivityFeed feed);
    }
}
