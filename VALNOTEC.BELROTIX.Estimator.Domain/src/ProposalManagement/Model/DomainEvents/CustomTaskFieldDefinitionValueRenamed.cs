/*
 * Domain event for a renamed list value of a custom task field definition; it carries the
 * definition and the value object, but not the value's former name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionValueRenamed : DomainEvent
    {
        public CustomTaskFieldDefinitionValueRenamed(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            this.Definition = definition;
            this.Value = value;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
        public TaskCustomFieldDefinitionListValue Value { get; private set; }
    }
}
