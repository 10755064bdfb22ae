/*
 * Announces a deleted activity feed together with the breakdown structure it belonged to.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureActivityFeedDeleted : DomainEvent
    {
        public ProposalBreakdownStructureActivityFeedDeleted(ProposalBreakdownStructureActivityFeed activityFeed, ProposalBreakdownStructure pbs)
        {
            // Both arguments are checked before anything is assigned, so a constructed event never
            // holds null.
            if (activityFeed == null) throw new ArgumentNullException(nameof(activityFeed));
            if (pbs == null) throw new ArgumentNullException(nameof(pbs));

            ActivityFeed = activityFeed;
            PBS = pbs;
        }

        public ProposalBreakdownStructureActivityFeed ActivityFeed { get; private set; }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
