/*
 * Domain event for a conflicted Resource. The constructor keeps the resource reference as passed,
 * null included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceConflicted : DomainEvent
    {
        public ResourceConflicted(Resource resource)
        {
            Resource = resource;
        }
        public Resource Resource { get; private set; }
    }
}
