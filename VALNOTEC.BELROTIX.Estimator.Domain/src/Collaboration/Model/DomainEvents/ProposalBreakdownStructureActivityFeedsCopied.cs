/*
 * Groups several single activity feed copy events into one batch event so they can be handled
 * together.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureActivityFeedsCopied : BatchDomainEvent
    {
        public ProposalBreakdownStructureActivityFeedsCopied(IEnumerable<ProposalBreakdownStructureActivityFeedCopied> innerEvents) : base(innerEvents)
        {
        }
    }
}
