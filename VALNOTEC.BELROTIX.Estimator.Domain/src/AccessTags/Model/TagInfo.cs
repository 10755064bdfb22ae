/*
 * Value object wrapping one tag's EntityId, with that id as its only equality attribute;
 * GetSnapshot copies the id's raw Value into a TagInfoSnapshot, and the taggable factories rebuild
 * TagInfo from a snapshot's Tag.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class TagInfo : ValueObject<TagInfo>
    {
        private EntityId tag;

        public TagInfo(EntityId tag)
        {
            this.tag = tag;
        }

        public EntityId Tag { get { return tag; } }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>
            {
                tag
            };
        }

        public TagInfoSnapshot GetSnapshot()
        {
            return new TagInfoSnapshot
            {
                Tag = tag.Value
            };
        }
    }
}
