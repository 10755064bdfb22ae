/*
 * Domain event for a resource field added to a travel, carrying the travel and the new field info
 * as Value; the constructor throws ArgumentNullException when either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityResourceFieldAdded : DomainEvent
    {
        public TravelIdentityResourceFieldAdded(Travel travel, ResourceFieldInfo value)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public Travel Travel { get; }
        public ResourceFieldInfo Value { get; }
    }
}
