/*
 * Groups several single activity feed import events into one batch event so they can be handled
 * together.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureActivityFeedsImported : BatchDomainEvent
    {
        public ProposalBreakdownStructureActivityFeedsImported(IEnumerable<ProposalBreakdownStructureActivityFeedImported> innerEvents) : base(innerEvents)
        {
        }
    }
}
