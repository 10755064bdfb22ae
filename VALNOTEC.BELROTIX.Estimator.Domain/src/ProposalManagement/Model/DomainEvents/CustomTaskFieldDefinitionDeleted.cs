/*
 * Domain event carrying the custom task field definition that was deleted, assigned once by the
 * constructor and read through the Definition property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionDeleted : DomainEvent
    {
        public CustomTaskFieldDefinitionDeleted(TaskCustomFieldDefinition definition)
        {
            this.Definition = definition;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
    }
}
