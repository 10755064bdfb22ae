/*
 * Domain event for a list value removed from a custom task field definition, keeping references to
 * both the definition and the removed value so handlers can still read them.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionValueRemoved : DomainEvent
    {
        public CustomTaskFieldDefinitionValueRemoved(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            this.Definition = definition;
            this.Value = value;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
        public TaskCustomFieldDefinitionListValue Value { get; private set; }
    }
}
