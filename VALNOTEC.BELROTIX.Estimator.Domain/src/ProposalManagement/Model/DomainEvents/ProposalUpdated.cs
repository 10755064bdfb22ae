/*
 * Generic domain event signalling that a proposal changed, carrying only the proposal reference.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalUpdated : DomainEvent
    {
        public ProposalUpdated(Proposal proposal) {
            this.Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }
    }
}
