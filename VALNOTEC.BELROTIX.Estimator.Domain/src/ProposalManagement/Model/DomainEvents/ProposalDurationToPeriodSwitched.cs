/*
 * Domain event for a proposal switching from a duration to a period. It keeps the duration held
 * before the switch, and Previous has a public setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalDurationToPeriodSwitched : DomainEvent
    {
        public ProposalDurationToPeriodSwitched(Proposal proposal, DurationValue previous) {
            this.Proposal = proposal;
            this.Previous = previous;
        }

        public Proposal Proposal { get; private set; }
        public DurationValue Previous { get; set; }
    }
}
