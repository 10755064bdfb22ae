/*
 * Batch deletion event for LocalResourceCustomFieldValue items. The definition and the deleted
 * values both go to the two-parameter MultipleDeletedEvent base, and this class adds no members of
 * its own.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleCustomResourceFieldValueDeleted : MultipleDeletedEvent<LocalResourceCustomField, LocalResourceCustomFieldValue>
    {
        public MultipleCustomResourceFieldValueDeleted(LocalResourceCustomField definition, LocalResourceCustomFieldValue[] deletedItems)
            : base(definition, deletedItems)
        { }
    }
}
