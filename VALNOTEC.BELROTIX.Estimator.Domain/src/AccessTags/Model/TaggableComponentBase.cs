/*
 * Keeps an ordered tag list for an aggregate with a required source id, plus an array of the tags
 * it started with, which subclasses pass as the previous tags in their events. Add, Remove,
 * Replace and Clear change only the live list, never that starting copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class TaggableComponentBase : AggregateRoot
    {
        private EntityId source;
        private List<TagInfo> tags;
        private TagInfo[] original;
        private bool created;

        protected TaggableComponentBase(EntityId id, EntityId source, IEnumerable<TagInfo> tags, bool created = false)
            : base(id)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            tags = tags ?? Enumerable.Empty<TagInfo>();
            this.tags = new List<TagInfo>(tags);
            this.original = tags.ToArray();
            this.created = created;
        }

        public EntityId Source { get { return source; } }

        public IEnumerable<TagInfo> Tags { get { return tags; } }
        protected TagInfo[] Original { get { return original; } }

        /// <summary>
        /// True only when the counts match and every own tag is found in other: {A,B} against {B,A}
        /// gives true, against {A,A} false because B is missing.
        /// </summary>
        public bool HasSameTags(IEnumerable<TagInfo> other)
        {
            if (other == null || other.Count() != tags.Count)
                return false;

            return !tags.Except(other).Any();
        }

        /// <summary>
        /// A tag already present is skipped, so Replace with {A,A} leaves a single A.
        /// </summary>
        public void Add(EntityId tagId)
        {
            if (tags.Any(t => t.Tag == tagId))
                return;

            tags.Add(new TagInfo(tagId));
        }

        public void Remove(EntityId tagId)
        {
            tags.Remove(new TagInfo(tagId));
        }

        public void Replace(IEnumerable<EntityId> tags)
        {
            this.tags.Clear();

            foreach (var tag in tags)
            {
                Add(tag);
            }
        }

        public void Clear()
        {
            tags.Clear();
        }
    }

}
