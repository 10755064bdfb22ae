/*
 * Async operation that adds a follower, given by EntityId, to an activity feed of type T, where T
 * must derive from ActivityFeed.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface IAddFollowerService<T> where T : ActivityFeed
    {
        Task AddFollowerAsync(T activity, EntityId follower);
    }
}
