/*
 * Batch event that groups several UserTagsUpdated events into one, passing them to
 * BatchDomainEvent unchanged.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class MultipleUserTagsUpdated : BatchDomainEvent
    {
        public MultipleUserTagsUpdated(IEnumerable<UserTagsUpdated> innerEvents) : base(innerEvents)
        {
        }
    }
}
