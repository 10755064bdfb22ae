/*
 * Domain event for a new task component, holding the component, the tags that apply to it and the
 * id of the PBS that contains the task.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class TaskTaggableComponentCreated : DomainEvent
    {
        public TaskTaggableComponentCreated(TaggableComponent component, TagInfo[] actualTags, EntityId pbs)
        {
            // Only Task components pass; other types throw InvalidOperationException before any
            // property is set.
            if (component.Type != ComponentType.Task)
                throw new InvalidOperationException();
            Component = component;
            ActualTags = actualTags;
            PBS = pbs;
        }

        public TaggableComponent Component { get; }
        public TagInfo[] ActualTags { get; }
        public EntityId PBS { get; }
    }
}
