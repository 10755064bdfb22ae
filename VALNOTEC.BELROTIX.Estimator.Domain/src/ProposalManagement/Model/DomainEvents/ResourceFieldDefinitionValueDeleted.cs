/*
 * Domain event for a deleted ResourceFieldValue. It pairs the ResourceField definition with the
 * removed value, and neither is validated.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionValueDeleted : DomainEvent
    {
        public ResourceFieldDefinitionValueDeleted(ResourceField definition, ResourceFieldValue value)
        {
            Definition = definition;
            Value = value;
        }
        public ResourceField Definition { get; private set; }
        public ResourceFieldValue Value { get; private set; }
    }
}
