/*
 * Domain event for a conflicted IndirectPool. The constructor keeps the reference as passed, null
 * included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class IndirectPoolConflicted : DomainEvent
    {
        public IndirectPoolConflicted(IndirectPool indirectPool)
        {
            IndirectPool = indirectPool;
        }
        public IndirectPool IndirectPool { get; private set; }
    }
}
