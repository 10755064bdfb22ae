/*
 * Domain event for a deleted IndirectPool. It holds the pool reference it was given, with no
 * validation on construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class IndirectPoolDeleted : DomainEvent
    {
        public IndirectPoolDeleted(IndirectPool indirectPool)
        {
            IndirectPool = indirectPool;
        }
        public IndirectPool IndirectPool { get; private set; }
    }
}
