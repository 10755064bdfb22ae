/*
 * Domain event for a value added to a ResourceField. It pairs the definition with the new
 * ResourceFieldValue, and both are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionValueAdded : DomainEvent
    {
        public ResourceFieldDefinitionValueAdded(ResourceField definition, ResourceFieldValue value)
        {
            Definition = definition;
            Value = value;
        }
        public ResourceField Definition { get; private set; }
        public ResourceFieldValue Value { get; private set; }
    }
}
