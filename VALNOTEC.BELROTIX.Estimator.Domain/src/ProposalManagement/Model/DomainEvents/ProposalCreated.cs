/*
 * Domain event for a newly created proposal. FromTemplate defaults to false and, unlike Proposal,
 * has a public setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalCreated : DomainEvent
    {
        public ProposalCreated(Proposal proposal, bool fromTemplate = false) {
            this.Proposal = proposal;
            this.FromTemplate = fromTemplate;
        }

        public Proposal Proposal { get; private set; }

        public bool FromTemplate { get; set; }
    }
}
