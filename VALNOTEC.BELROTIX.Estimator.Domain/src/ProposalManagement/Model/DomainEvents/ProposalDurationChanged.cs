/*
 * Domain event for a proposal duration change. It carries the adjustment applied and the duration
 * before it, so the old value can be compared with the proposal's current one.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalDurationChanged : DomainEvent
    {
        public ProposalDurationChanged(Proposal proposal, DurationAdjustment adjustment, DurationValue previous) {
            this.Proposal = proposal;
            this.Adjustment = adjustment;
            this.Previous = previous;
        }

        public Proposal Proposal { get; private set; }
        public DurationAdjustment Adjustment { get; private set; }
        public DurationValue Previous { get; private set; }
    }
}
