/*
 * Domain event carrying a custom task field definition that was reordered; unlike the
 * position-update event, it records no previous position.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionReordered : DomainEvent
    {
        public CustomTaskFieldDefinitionReordered(TaskCustomFieldDefinition definition)
        {
            this.Definition = definition;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
    }
}
