/*
 * Domain event for a new proposal template. FromProposal is false by default, and
 * CreateTemplateFromProposalService sets it to true for a template made from a proposal.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents
{
    public sealed class ProposalTemplateCreated
        : DomainEvent
    {
        public ProposalTemplateCreated(ProposalTemplate template, bool fromProposal = false)
        {
            Template = template;
            FromProposal = fromProposal;
        }

        public ProposalTemplate Template { get; private set; }
        public bool FromProposal { get; private set; }
    }
}
