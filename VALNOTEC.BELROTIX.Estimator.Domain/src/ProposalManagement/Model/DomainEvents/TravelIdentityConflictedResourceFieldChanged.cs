/*
 * Domain event for a conflicted change to one of a travel's resource fields, carrying the travel,
 * the previous field info and a source identifier, each rejected with ArgumentNullException when
 * null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityConflictedResourceFieldChanged : DomainEvent
    {
        public TravelIdentityConflictedResourceFieldChanged(Travel travel, ResourceFieldInfo previous, EntityId sourceId)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
            this.SourceId = sourceId ?? throw new ArgumentNullException(nameof(sourceId));

            // Construction also fails with ArgumentException unless the previous field info is
            // flagged Conflicted.
            if (!previous.Conflicted)
                throw new ArgumentException(nameof(previous));
        }

        public Travel Travel { get; }
        public ResourceFieldInfo Previous { get; }
        public EntityId SourceId { get; }
    }
}
