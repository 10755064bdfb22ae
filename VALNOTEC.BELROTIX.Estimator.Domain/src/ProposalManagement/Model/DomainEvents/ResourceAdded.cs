/*
 * Domain event for an added Resource. It stores the given reference, and only the class itself can
 * reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAdded : DomainEvent
    {
        public ResourceAdded(Resource resource)
        {
            Resource = resource;
        }
        public Resource Resource { get; private set; }
    }
}
