/*
 * Domain event raised when a list value is added to a custom task field definition, carrying both
 * the owning definition and the new value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionValueAdded : DomainEvent
    {
        public CustomTaskFieldDefinitionValueAdded(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            this.Definition = definition;
            this.Value = value;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
        public TaskCustomFieldDefinitionListValue Value { get; private set; }
    }
}
