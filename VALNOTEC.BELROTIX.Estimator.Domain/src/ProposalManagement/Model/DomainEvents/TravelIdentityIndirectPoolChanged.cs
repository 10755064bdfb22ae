/*
 * Domain event for a change to a travel's indirect pool, carrying the travel and the previous pool
 * info, both required; unlike the conflicted variant it has no source id and no Conflicted check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityIndirectPoolChanged : DomainEvent
    {
        public TravelIdentityIndirectPoolChanged(Travel travel, IndirectPoolInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public IndirectPoolInfo Previous { get; }
    }
}
