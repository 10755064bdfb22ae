/*
 * Domain event for a restored proposal. It carries the lock status before the restore and a flag
 * telling whether the lock status changed.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalRestored : DomainEvent
    {
        public ProposalRestored(Proposal proposal, bool previousLockStatus, bool changedLockStatus) {
            this.Proposal = proposal;
            this.PreviousLockStatus = previousLockStatus;
            this.ChangedLockStatus = changedLockStatus;
        }

        public Proposal Proposal { get; private set; }
        public bool PreviousLockStatus { get; private set; }
        public bool ChangedLockStatus { get; private set; }
    }
}
