/*
 * Holds a user's access tags and records events when a user is created, has tags updated or has
 * them deleted, passing the tags held at construction as the previous set. New users come from
 * Factory.Create, which records a created event; stored users come from CreateFrom, which records
 * none. The exceptions below cover a missing user and users without tags or access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class TaggableUser : TaggableComponentBase, ITagProvider 
    {
        private TaggableUser(EntityId id, EntityId source, IEnumerable<TagInfo> tags, bool created) : base(id, source, tags, created) 
        {
        }

        /// <summary>
        /// True when at least one of the user's tags is among the given ids; an empty list on
        /// either side gives false.
        /// </summary>
        public bool HasAny(IEnumerable<EntityId> tags)
        {
            return Tags.Any(t => tags.Contains(t.Tag));
        }

        /// <summary>
        /// Passes Original, not the current list, so the event carries the set from before any
        /// change made through the base methods; OnTagsDeleted does the same.
        /// </summary>
        public void OnTagsUpdated() 
        {
            Record(new UserTagsUpdated(this, Original));
        }

        public void OnTagsDeleted()
        {
            Record(new UserTagsDeleted(this, Original));
        }

        public TaggableUserSnapshot GetSnapshot()
        {
            return new TaggableUserSnapshot
            {
                Id = id.Value,
                Source = Source.Value,
                Tags = Tags.Select(t => t.GetSnapshot()).ToList()
            };
        }

        public static class Factory
        {
            /// <summary>
            /// Starts a new user with no tags, still recording the created event.
            /// </summary>
            public static TaggableUser Create(EntityId id, EntityId source)
            {
                return Create(id, source, Enumerable.Empty<TagInfo>());
            }

            public static TaggableUser Create(EntityId id, EntityId source, IEnumerable<TagInfo> tags)
            {
                var component = new TaggableUser(id, source, tags, created: true);
                component.Record(new TaggableUserCreated(component));
                return component;
            }

            /// <summary>
            /// A null Tags list yields a user with no tags; created is false and no event is
            /// recorded.
            /// </summary>
            public static TaggableUser CreateFrom(TaggableUserSnapshot snapshot)
            {
                var tags = new List<TagInfo>();
                if (snapshot.Tags != null)
                {
                    foreach (var tagSnapshot in snapshot.Tags)
                    {
                        tags.Add(new TagInfo(tagSnapshot.Tag));
                    }
                }

                return new TaggableUser(snapshot.Id, snapshot.Source, tags, created: false);
            }
        }
    }

    public sealed class TaggableUserNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public TaggableUserNotFoundException(EntityId source) : base(null)
        {
            Id = source ?? throw new ArgumentNullException(nameof(source));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Component for User '{Id.Value}' not found.";
        }
    }

    public sealed class UserCantAssignTagsException : SharedKernel.Exceptions.EstimatorException
    {
        public UserCantAssignTagsException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"User need to have at least one assigned tag.";
        }
    }

    /// <summary>
    /// The message names the component type, as in "User does not have access to this Task."
    /// </summary>
    public sealed class UserHasNoAccessException : SharedKernel.Exceptions.EstimatorException
    {
        public UserHasNoAccessException(ComponentType type) : base(null)
        {
            Type = type;
        }

        public ComponentType Type { get; private set; }

        protected override string GetMessage()
        {
            return $"User does not have access to this {Type}.";
        }
    }
}
