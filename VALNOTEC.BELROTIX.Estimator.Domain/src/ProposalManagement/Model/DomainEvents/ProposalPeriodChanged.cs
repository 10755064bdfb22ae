/*
 * Domain event for a proposal period change. It keeps the period held before the change, while the
 * current one is read from the proposal.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalPeriodChanged : DomainEvent
    {
        public ProposalPeriodChanged(Proposal proposal, Period previous) {
            this.Proposal = proposal;
            this.Previous = previous;
        }

        public Proposal Proposal { get; private set; }
        public Period Previous { get; private set; }
    }
}
