/*
 * Groups several ProposalTemplateDeleted events into one batch event by passing them to the
 * BatchDomainEvent base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents
{
    public sealed class MultipleProposalTemplateDeleted
        : BatchDomainEvent
    {
        public MultipleProposalTemplateDeleted(IEnumerable<ProposalTemplateDeleted> innerEvents) : base(innerEvents)
        {
        }
    }
}
