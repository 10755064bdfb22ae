/*
 * Domain event for changed task tags, holding the task component, its current and previous tags,
 * and the id of its PBS.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class TaskTagsUpdated : DomainEvent
    {
        public TaskTagsUpdated(TaggableComponent component, TagInfo[] actualTags, TagInfo[] previous, EntityId pbs)
        {
            // Non-task components throw InvalidOperationException; the tag arrays and PBS id are
            // stored without checks.
            if (component.Type != ComponentType.Task)
                throw new InvalidOperationException();
            Component = component;
            ActualTags = actualTags;
            Previous = previous;
            PBS = pbs;
        }

        public TaggableComponent Component { get; }
        public TagInfo[] ActualTags { get; }
        public TagInfo[] Previous { get; }
        public EntityId PBS { get; }
    }
}
