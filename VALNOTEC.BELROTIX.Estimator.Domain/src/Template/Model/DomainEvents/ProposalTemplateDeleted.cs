/*
 * Domain event carrying one deleted proposal template. Events of this type are what
 * MultipleProposalTemplateDeleted collects into a batch.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents
{
    public sealed class ProposalTemplateDeleted
        : DomainEvent
    {
        public ProposalTemplateDeleted(ProposalTemplate template)
        {
            Template = template;
        }

        public ProposalTemplate Template { get; private set; }
    }
}
