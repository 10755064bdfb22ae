/*
 * Domain event for a change to a travel's rate band, carrying the travel and the previous rate
 * band info; the constructor throws ArgumentNullException when either is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelIdentityRateBandChanged : DomainEvent
    {
        public TravelIdentityRateBandChanged(Travel travel, RateBandInfo previous)
        {
            this.Travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public Travel Travel { get; }
        public RateBandInfo Previous { get; }
    }
}
