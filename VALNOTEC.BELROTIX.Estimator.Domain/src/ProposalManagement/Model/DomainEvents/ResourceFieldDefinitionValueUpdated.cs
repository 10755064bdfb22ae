/*
 * Domain event for an updated ResourceFieldValue. It pairs the ResourceField definition with the
 * value object, and both are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionValueUpdated : DomainEvent
    {
        public ResourceFieldDefinitionValueUpdated(ResourceField definition, ResourceFieldValue value)
        {
            Definition = definition;
            Value = value;
        }
        public ResourceField Definition { get; private set; }
        public ResourceFieldValue Value { get; private set; }
    }
}
