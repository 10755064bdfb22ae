/*
 * Adds snapshot support to an activity feed. GetSnapshot copies the feed's id, source and
 * followers into a new TData. SnapshotHelper.CreateFrom turns stored follower snapshots back into
 * Follower objects, which a derived feed can pass to the constructor.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public abstract class ActivityFeed<TData> : ActivityFeed
        where TData : ActivityFeedSnapshot, new()
    {
        protected ActivityFeed(EntityId id, EntityId source, IEnumerable<Follower> followers)
            : base(id, source, followers)
        {
        }


        public virtual TData GetSnapshot()
        {
            var snapshot = new TData();
            snapshot.Id = Id.Value;
            snapshot.Source = Source.Value;
            // The array is sized from Followers.Count and then filled in GetFollowers order, so
            // two followers land at indexes 0 and 1.
            snapshot.Followers = new ActivityFeedSnapshot.FollowerSnapshot[Followers.Count];
            int index = 0;
            foreach (var follower in Followers.GetFollowers())
            {
                snapshot.Followers[index] = new ActivityFeedSnapshot.FollowerSnapshot()
                {
                    Id = follower.User.Value,
                    Name = follower.Name.Value
                };
                ++index;
            }
            return snapshot;
        }


        public static class SnapshotHelper
        {
            /// <summary>
            /// Runs lazily as an iterator: nothing is converted, and a null array is not touched,
            /// until the result is enumerated.
            /// </summary>
            public static IEnumerable<Follower> CreateFrom(ActivityFeedSnapshot.FollowerSnapshot[] followers)
            {
                foreach (var follower in followers)
                {
                    var snapshot = new Follower(follower.Id, follower.Name);
                    yield return snapshot;
                }
            }
        }
    }
}
