/*
 * Batch deletion event for list values of one custom task field definition; the definition and the
 * deleted values array both go to the two-type-argument base class, and nothing is added here.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleCustomTaskFieldValueDeleted : MultipleDeletedEvent<TaskCustomFieldDefinition, TaskCustomFieldDefinitionListValue>
    {
        public MultipleCustomTaskFieldValueDeleted(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue[] deletedItems)
            : base(definition, deletedItems)
        {
        }
    }
}
