/*
 * Domain event raised with a newly created custom task field definition, held in a single
 * Definition property that only the constructor assigns.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionCreated : DomainEvent
    {
        public CustomTaskFieldDefinitionCreated(TaskCustomFieldDefinition definition)
        {
            this.Definition = definition;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
    }
}
