/*
 * Domain event for a resource field removed from a travel, carrying the travel and the removed
 * field's info; the constructor throws ArgumentNullException when either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityResourceFieldRemoved : DomainEvent
    {
        public TravelIdentityResourceFieldRemoved(Travel travel, ResourceFieldInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public ResourceFieldInfo Previous { get; }
    }
}
