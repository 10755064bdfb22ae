/*
 * Domain event recording a proposal and the lock state it was set to; the flag is the new value,
 * not the old one.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalLockStatusUpdated : DomainEvent
    {
        public ProposalLockStatusUpdated(Proposal proposal, bool isLocked) {
            this.Proposal = proposal;
            this.IsLocked = isLocked;
        }

        public Proposal Proposal { get; private set; }

        public bool IsLocked { get; private set; }
    }
}
