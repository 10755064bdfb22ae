/*
 * Domain event for a ResourceEstimate whose conflicted curve changed. It carries the CurveInfo
 * held before the change.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceEstimateConflictedCurveChanged : DomainEvent
    {
        public ResourceEstimateConflictedCurveChanged(ResourceEstimate estimate, CurveInfo previous)
        {
            // A null estimate or a null previous CurveInfo throws ArgumentNullException. The
            // get-only properties cannot change after construction.
            Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
            Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceEstimate Estimate { get; }
        public CurveInfo Previous { get; }
    }
}
