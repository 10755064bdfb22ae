/*
 * Records that a follower was added to a system activity feed, carrying the feed and the follower.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemFollowerAdded : DomainEvent
    {
        public SystemActivityFeed ActivityFeed { get; private set; }
        
        public Follower Follower { get; private set; }

        /// <summary>
        /// Both arguments are required. The feed is checked first, so it is the parameter named
        /// when both are null.
        /// </summary>
        public SystemFollowerAdded(SystemActivityFeed activityFeed, Follower follower)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }

            if (follower == null)
            {
                throw new ArgumentNullException(nameof(follower));
            }

            ActivityFeed = activityFeed;
            Follower = follower;
        }
    }
}
