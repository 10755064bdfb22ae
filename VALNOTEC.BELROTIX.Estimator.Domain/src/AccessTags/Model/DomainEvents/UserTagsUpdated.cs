/*
 * Domain event for changed user tags, holding the taggable user and its previous tags;
 * MultipleUserTagsUpdated can batch several of these.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class UserTagsUpdated : DomainEvent
    {
        public UserTagsUpdated(TaggableUser component, TagInfo[] previous)
        {
            Component = component;
            Previous = previous;
        }

        public TaggableUser Component { get; }
        public TagInfo[] Previous { get; }
    }
}
