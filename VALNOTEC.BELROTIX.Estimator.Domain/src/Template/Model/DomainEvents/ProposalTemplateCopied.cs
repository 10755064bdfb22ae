/*
 * Domain event for a template copy, holding the source template and the new template. The
 * constructor takes the source first and the new template second, and both values are fixed after
 * construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents
{
    public sealed class ProposalTemplateCopied
        : DomainEvent
    {
        public ProposalTemplateCopied(ProposalTemplate source, ProposalTemplate template)
        {
            Template = template;
            Source = source;
        }

        public ProposalTemplate Template { get; private set; }
        public ProposalTemplate Source { get; private set; }
    }
}
