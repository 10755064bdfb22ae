/*
 * Domain event for a new taggable user. The constructor rejects null with ArgumentNullException,
 * so Taggable is never null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class TaggableUserCreated : DomainEvent
    {
        public TaggableUserCreated(TaggableUser taggable)
        {
            if (taggable == null)
                throw new ArgumentNullException(nameof(taggable));
            Taggable = taggable;
        }

        public TaggableUser Taggable { get; }
    }
}
