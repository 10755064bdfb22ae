/*
 * Domain event for removal of a user's tags, holding the taggable user and the tags it had before.
 * Both are stored without checks.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class UserTagsDeleted : DomainEvent
    {
        public UserTagsDeleted(TaggableUser component, TagInfo[] previous)
        {
            Component = component;
            Previous = previous;
        }

        public TaggableUser Component { get; }
        public TagInfo[] Previous { get; }
    }
}
