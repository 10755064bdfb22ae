/*
 * Records that a proposal's activity feed was copied from one proposal to another, carrying the
 * feed, the source proposal and the target proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalActivityFeedCopied : DomainEvent
    {
        public ProposalActivityFeed ActivityFeed { get; private set; }

        public Proposal Proposal { get; private set; }

        public Proposal FromProposal { get; private set; }


        /// <summary>
        /// All three arguments must be non-null. The checks run in the order activityFeed,
        /// proposal, source, which is not the parameter order, so if both proposals are null the
        /// exception names proposal.
        /// </summary>
        public ProposalActivityFeedCopied(ProposalActivityFeed activityFeed, Proposal source, Proposal proposal)
        {
            ActivityFeed = activityFeed ?? throw new ArgumentNullException(nameof(activityFeed));
            Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            FromProposal = source ?? throw new ArgumentNullException(nameof(source));
        }
    }
}
