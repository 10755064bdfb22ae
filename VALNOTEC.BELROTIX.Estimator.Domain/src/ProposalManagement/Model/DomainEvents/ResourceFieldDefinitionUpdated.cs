/*
 * Domain event for an updated ResourceField definition. It holds the reference it was given,
 * without any validation.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionUpdated : DomainEvent
    {
        public ResourceFieldDefinitionUpdated(ResourceField definition)
        {
            Definition = definition;
        }
        public ResourceField Definition { get; private set; }
    }
}
