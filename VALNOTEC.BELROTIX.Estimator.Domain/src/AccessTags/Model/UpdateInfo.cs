/*
 * Describes one tag update: the component it targets, the acting user's tags, and the tags to add
 * and to remove. Visitors and validators only read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class UpdateInfo
    {
        private TaggableComponent component;
        private IEnumerable<EntityId> add;
        private IEnumerable<EntityId> remove;
        private IEnumerable<EntityId> userTags;

        /// <summary>
        /// userTags is required, while a null add or remove becomes an empty sequence so callers
        /// can enumerate it without null checks; component is not checked. Sequences are kept by
        /// reference, so a lazy one is enumerated again on each use.
        /// </summary>
        public UpdateInfo(TaggableComponent component, IEnumerable<EntityId> userTags, IEnumerable<EntityId> add = null, IEnumerable<EntityId> remove = null)
        {
            if (userTags == null)
            {
                throw new ArgumentNullException();
            }

            this.component = component;
            this.userTags = userTags;
            this.add = add ?? Enumerable.Empty<EntityId>();
            this.remove = remove ?? Enumerable.Empty<EntityId>();
        }

        public TaggableComponent Component { get { return component; } }
        public IEnumerable<EntityId> Add { get { return add; } }
        public IEnumerable<EntityId> Remove { get { return remove; } }
        public IEnumerable<EntityId> UserTags { get { return userTags; } }

        /// <summary>
        /// Equality here is EntityId's == operator.
        /// </summary>
        public bool IsUserTag(EntityId tag)
        {
            return userTags.Any(t => t == tag);
        }
    }
}
