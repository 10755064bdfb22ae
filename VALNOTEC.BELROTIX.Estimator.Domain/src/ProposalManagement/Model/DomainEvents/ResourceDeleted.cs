/*
 * Domain event for a deleted Resource. It holds the resource reference it was given, with no
 * validation on construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceDeleted : DomainEvent
    {
        public ResourceDeleted(Resource resource)
        {
            Resource = resource;
        }
        public Resource Resource { get; private set; }
    }
}
