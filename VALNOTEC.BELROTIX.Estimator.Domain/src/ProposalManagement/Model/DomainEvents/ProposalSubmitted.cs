/*
 * Domain event carrying the proposal that was submitted, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalSubmitted : DomainEvent
    {
        public ProposalSubmitted(Proposal proposal) {
            this.Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }
    }
}
