/*
 * Domain event for a deleted ResourceEstimate. It stores the estimate reference unchecked behind a
 * private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceEstimateDeleted : DomainEvent
    {
        public ResourceEstimateDeleted(ResourceEstimate estimate)
        {
            Estimate = estimate;
        }
        public ResourceEstimate Estimate { get; private set; }
    }
}
