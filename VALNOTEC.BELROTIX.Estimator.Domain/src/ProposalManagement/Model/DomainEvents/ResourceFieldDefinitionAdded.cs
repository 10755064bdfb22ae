/*
 * Domain event for an added ResourceField definition. It stores the given reference, and only the
 * class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionAdded : DomainEvent
    {
        public ResourceFieldDefinitionAdded(ResourceField definition)
        {
            Definition = definition;
        }
        public ResourceField Definition { get; private set; }
    }
}
