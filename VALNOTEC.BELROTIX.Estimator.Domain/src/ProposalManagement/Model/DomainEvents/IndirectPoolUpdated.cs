/*
 * Domain event for an updated IndirectPool. The constructor keeps the given reference unchecked
 * behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class IndirectPoolUpdated : DomainEvent
    {
        public IndirectPoolUpdated(IndirectPool indirectPool)
        {
            IndirectPool = indirectPool;
        }
        public IndirectPool IndirectPool { get; private set; }
    }
}
