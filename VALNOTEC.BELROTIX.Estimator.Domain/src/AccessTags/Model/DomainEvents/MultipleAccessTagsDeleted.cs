/*
 * Bulk deletion event holding the array of deleted access tags, with all storage left to
 * MultipleDeletedEvent.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class MultipleAccessTagsDeleted : MultipleDeletedEvent<AccessTag>
    {
        public MultipleAccessTagsDeleted(AccessTag[] deletedItems) : base(deletedItems)
        {
        }
    }
}
