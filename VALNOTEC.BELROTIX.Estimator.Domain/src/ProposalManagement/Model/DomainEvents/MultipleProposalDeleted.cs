/*
 * Batch domain event that wraps a sequence of single ProposalDeleted events and passes them to the
 * BatchDomainEvent base.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleProposalDeleted : BatchDomainEvent
    {
        public MultipleProposalDeleted(IEnumerable<ProposalDeleted> innerEvents)
            : base(innerEvents)
        {
        }
    }
}
