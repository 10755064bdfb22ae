/*
 * Domain event carrying the proposal that was deleted, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalDeleted : DomainEvent
    {
        public ProposalDeleted(Proposal proposal) {
            this.Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }
    }
}
