/*
 * Domain event for a deleted ResourceField definition. The constructor keeps the reference as
 * passed, null included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldDefinitionDeleted : DomainEvent
    {
        public ResourceFieldDefinitionDeleted(ResourceField definition)
        {
            Definition = definition;
        }
        public ResourceField Definition { get; private set; }
    }
}
