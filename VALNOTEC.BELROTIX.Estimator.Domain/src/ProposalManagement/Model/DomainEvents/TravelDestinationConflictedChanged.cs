/*
 * Domain event for a change in a travel's conflicted destination, carrying the travel and its
 * previous destination info; the constructor throws ArgumentNullException if either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelDestinationConflictedChanged : DomainEvent
    {
        public TravelDestinationConflictedChanged(Travel travel, DestinationInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public DestinationInfo Previous { get; }
    }
}
