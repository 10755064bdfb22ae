/*
 * Domain event for a change to a PBS component's tags, holding the component, its new and previous
 * tags, and the owning proposal id.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class PBSTagsUpdated : DomainEvent
    {
        public PBSTagsUpdated(TaggableComponent component, TagInfo[] actualTags, TagInfo[] previous, EntityId proposal)
        {
            // Only PBS components are accepted; any other type throws InvalidOperationException
            // before any property is set.
            if (component.Type != ComponentType.PBS)
                throw new InvalidOperationException();
            Component = component;
            ActualTags = actualTags;
            Previous = previous;
            Proposal = proposal;
        }

        public TaggableComponent Component { get; }
        public TagInfo[] ActualTags { get; }
        public TagInfo[] Previous { get; }
        public EntityId Proposal { get; }
    }
}
