/*
 * Async operation that removes a follower, given by EntityId, from an activity feed of type T
 * derived from ActivityFeed.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface IRemoveFollowerService<T> where T : ActivityFeed
    {
        Task RemoveFollowerAsync(T activity, EntityId follower);
    }
}
