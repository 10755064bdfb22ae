/*
 * Domain event for a change in a travel estimate's conflicted curve, carrying the estimate and its
 * previous curve info; the constructor throws ArgumentNullException if either argument is null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelEstimateConflictedCurveChanged : DomainEvent
    {
        public TravelEstimateConflictedCurveChanged(TravelEstimate estimate, CurveInfo previous)
        {
            this.Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public TravelEstimate Estimate { get; }
        public CurveInfo Previous { get; }
    }
}
