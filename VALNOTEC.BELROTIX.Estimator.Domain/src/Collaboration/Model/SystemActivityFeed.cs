using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// The one system-wide feed. Every user follows it unless excluded, so the stored followers
    /// are the users who left it.
    /// </summary>
    public sealed class SystemActivityFeed
        : ActivityFeed<SystemActivitySnapshot>
    {
        private SystemActivityFeed(EntityId id, EntityId source,
            IEnumerable<Follower> followers)
            : base(id, source, followers)
        {
        }

        public override ActivityType Type => ActivityType.System;

        protected override IFollowerManager CreateFollowerManager() => new SystemFollowerManager();

        protected override void OnFollowerAdded(Follower follower)
        {
            Record(new SystemFollowerAdded(this, follower));
        }

        protected override void OnFollowerRemoved(Follower follower)
        {
            Record(new SystemFollowerRemoved(this, follower));
        }

        public bool IsExcluded(EntityId user) =>
            Followers.GetFollowers().Any(f => f.User == user);

        public static class Factory
        {
            /// <summary>
            /// Rebuilds the stored feed without recording any event.
            /// </summary>
            public static SystemActivityFeed CreateFrom(SystemActivitySnapshot snapshot)
            {
                if (snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                return new SystemActivityFeed(
                    snapshot.Id, snapshot.Source, SnapshotHelper.CreateFrom(snapshot.Followers));
            }
        }
    }
}
