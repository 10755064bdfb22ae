/*
 * Domain event for a change to a travel's resource, carrying the travel and the previous resource
 * info; the constructor throws ArgumentNullException when either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityResourceChanged : DomainEvent
    {
        public TravelIdentityResourceChanged(Travel travel, ResourceInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public ResourceInfo Previous { get; }
    }
}
