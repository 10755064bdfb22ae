/*
 * Domain event for a resolved IndirectPool. It stores the pool reference passed in, and only the
 * class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class IndirectPoolResolved : DomainEvent
    {
        public IndirectPoolResolved(IndirectPool indirectPool)
        {
            IndirectPool = indirectPool;
        }
        public IndirectPool IndirectPool { get; private set; }
    }
}
