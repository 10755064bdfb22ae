/*
 * Records that an activity feed was copied between breakdown structures, holding the feed, the
 * structure it came from and the target structure.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureActivityFeedCopied : DomainEvent
    {
        public ProposalBreakdownStructureActivityFeedCopied(ProposalBreakdownStructureActivityFeed activityFeed, ProposalBreakdownStructure source, ProposalBreakdownStructure pbs)
        {
            // All three arguments are required; any null throws ArgumentNullException, so a
            // constructed event never holds a null reference.
            ActivityFeed = activityFeed ?? throw new ArgumentNullException(nameof(activityFeed));
            FromPBS = source ?? throw new ArgumentNullException(nameof(source));
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
        }

        public ProposalBreakdownStructureActivityFeed ActivityFeed { get; private set; }
        public ProposalBreakdownStructure FromPBS { get; private set; }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
