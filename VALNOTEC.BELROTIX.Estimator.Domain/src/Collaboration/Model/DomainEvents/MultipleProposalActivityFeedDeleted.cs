/*
 * Wraps a set of ProposalActivityFeedDeleted events in one batch event; the constructor passes the
 * sequence straight to BatchDomainEvent without checking it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class MultipleProposalActivityFeedDeleted : BatchDomainEvent
    {
        public MultipleProposalActivityFeedDeleted(IEnumerable<ProposalActivityFeedDeleted> innerEvents) : base(innerEvents)
        {
        }
    }
}
