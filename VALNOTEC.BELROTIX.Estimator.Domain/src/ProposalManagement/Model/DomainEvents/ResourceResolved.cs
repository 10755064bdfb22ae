/*
 * Domain event for a resolved Resource. It stores the resource reference passed in, and only the
 * class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceResolved : DomainEvent
    {
        public ResourceResolved(Resource resource)
        {
            Resource = resource;
        }
        public Resource Resource { get; private set; }
    }
}
