/*
 * Records that a follower was added to a proposal breakdown structure's activity feed, carrying
 * both the feed and the follower.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureFollowerAdded : DomainEvent
    {
        public ProposalBreakdownStructureActivityFeed ActivityFeed { get; private set; }
        public Follower Follower { get; private set; }

        /// <summary>
        /// Both arguments are required. The feed is checked before the follower, so a call with
        /// both null reports activityFeed.
        /// </summary>
        public ProposalBreakdownStructureFollowerAdded(ProposalBreakdownStructureActivityFeed activityFeed, Follower follower)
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
