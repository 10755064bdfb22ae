/*
 * Domain event for a change to one of a travel's resource fields, carrying the travel and the
 * field info before the change; the constructor throws ArgumentNullException when either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityResourceFieldChanged : DomainEvent
    {
        public TravelIdentityResourceFieldChanged(Travel travel, ResourceFieldInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public ResourceFieldInfo Previous { get; }
    }
}
