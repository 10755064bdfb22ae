/*
 * Collects the components that visitors mark as updated or deleted, each paired with its component
 * type so they can be queried by type. Both lists keep insertion order and accept duplicates, and
 * one component can sit in both. The getters return lazy queries over the live lists, so marks
 * made later show up when a result is enumerated again.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class TaggableEditContext : IEditContext
    {
        private IList<KeyValuePair<ComponentType, TaggableComponent>> updated;
        private IList<KeyValuePair<ComponentType, TaggableComponent>> deleted;

        public TaggableEditContext()
        {
            updated = new List<KeyValuePair<ComponentType, TaggableComponent>>();
            deleted = new List<KeyValuePair<ComponentType, TaggableComponent>>();
        }

        public void MarkUpdated(TaggableComponent aggregate, ComponentType type)
        {
            updated.Add(new KeyValuePair<ComponentType, TaggableComponent>(type, aggregate));
        }

        public IEnumerable<TaggableComponent> GetUpdated()
        {
            return updated.Select(kv => kv.Value);
        }

        /// <summary>
        /// TaggableVisitor.IsUpdated and IsDeleted search these filtered results by Id.
        /// </summary>
        public IEnumerable<TaggableComponent> GetUpdated(ComponentType type)
        {
            return updated.Where(kv => kv.Key == type).Select(kv => kv.Value);
        }

        public void MarkDeleted(TaggableComponent aggregate, ComponentType type)
        {
            deleted.Add(new KeyValuePair<ComponentType, TaggableComponent>(type, aggregate));
        }

        public IEnumerable<TaggableComponent> GetDeleted()
        {
            return deleted.Select(kv => kv.Value);
        }

        public IEnumerable<TaggableComponent> GetDeleted(ComponentType type)
        {
            return deleted.Where(kv => kv.Key == type).Select(kv => kv.Value);
        }
    }
}
