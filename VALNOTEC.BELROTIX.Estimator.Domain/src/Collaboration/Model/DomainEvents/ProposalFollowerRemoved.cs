/*
 * Records that a follower was removed from a proposal's activity feed, carrying the feed and the
 * follower.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalFollowerRemoved : DomainEvent
    {
        public ProposalActivityFeed ActivityFeed { get; private set; }
        
        public Follower Follower { get; private set; }
        /// <summary>
        /// Both arguments are required. The feed is checked first, so it is the parameter named
        /// when both are null.
        /// </summary>
        public ProposalFollowerRemoved(ProposalActivityFeed activityFeed, Follower follower)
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
