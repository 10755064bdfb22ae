/*
 * Carries a newly created breakdown structure record with its proposal and the tags in effect at
 * creation.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    /// <summary>
    /// Raised when a breakdown structure record is created; ActualTags are the tags in effect.
    /// </summary>
    public sealed class PBSTaggableComponentCreated : DomainEvent
    {
        public PBSTaggableComponentCreated(TaggableComponent component, TagInfo[] actualTags, EntityId proposal)
        {
            // Any other component type throws, so consumers can rely on Component being a PBS
            // record.
            if (component.Type != ComponentType.PBS)
                throw new InvalidOperationException();
            Component = component;
            // The caller's array is stored as passed, so later changes to it show through
            // ActualTags.
            ActualTags = actualTags;
            Proposal = proposal;
        }

        public TaggableComponent Component { get; }
        public TagInfo[] ActualTags { get; }
        public EntityId Proposal { get; }
    }
}
