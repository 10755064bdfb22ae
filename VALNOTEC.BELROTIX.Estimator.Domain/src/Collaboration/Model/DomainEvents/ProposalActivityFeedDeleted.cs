/*
 * Records the deletion of a proposal's activity feed, carrying the feed, its proposal and a
 * timestamp supplied by the caller.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class ProposalActivityFeedDeleted : DomainEvent
    {
        public ProposalActivityFeed ActivityFeed { get; private set; }

        public Proposal Proposal { get; private set; }

        /// <summary>
        /// The feed and proposal are checked for null and feed is checked first, but
        /// sourceTimestamp is stored without any check.
        /// </summary>
        public ProposalActivityFeedDeleted(ProposalActivityFeed activityFeed, Proposal proposal, Timestamp sourceTimestamp)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            ActivityFeed = activityFeed;
            Proposal = proposal;
            // Timestamp is inherited from DomainEvent. This line replaces whatever value it held
            // with the caller's, so the event's time is the one passed in.
            Timestamp = sourceTimestamp;
        }
    }
}
