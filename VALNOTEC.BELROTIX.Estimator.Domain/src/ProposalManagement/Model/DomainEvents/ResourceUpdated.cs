/*
 * Domain event for an updated Resource. The constructor keeps the reference as given, with no null
 * check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceUpdated : DomainEvent
    {
        public ResourceUpdated(Resource resource)
        {
            Resource = resource;
        }
        public Resource Resource { get; private set; }
    }
}
