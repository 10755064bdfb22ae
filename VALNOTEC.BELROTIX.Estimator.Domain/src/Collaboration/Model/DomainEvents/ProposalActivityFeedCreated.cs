/*
 * Records the creation of a proposal's activity feed, carrying the feed and the proposal it
 * belongs to.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalActivityFeedCreated : DomainEvent
    {
        public ProposalActivityFeed ActivityFeed { get; private set; }

        public Proposal Proposal { get; private set; }


        /// <summary>
        /// A null feed or proposal is rejected with ArgumentNullException. The feed is checked
        /// first, so it is the parameter named when both are null.
        /// </summary>
        public ProposalActivityFeedCreated(ProposalActivityFeed activityFeed, Proposal proposal)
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
        }
    }
}
