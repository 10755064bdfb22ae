using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// In-memory map from alias id to alias; adding an existing id replaces the stored alias instead
    /// of throwing.
    /// </summary>
    public class ResourceAliasCache : IResourceAliasCache
    {
        private IDictionary<EntityId, ResourceAlias> elements;

        public ResourceAliasCache()
        {
            this.elements = new Dictionary<EntityId, ResourceAlias>();
        }

        public void Add(EntityId id, ResourceAlias info)
        {
            elements[id] = info;
        }

        /// <summary>
        /// Later duplicates in the collection overwrite earlier ones.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<EntityId, ResourceAlias>> collection)
        {
            foreach (var c in collection)
            {
                elements[c.Key] = c.Value;
            }
        }

        public int Count => elements.Count;

        public bool Exists(EntityId id)
        {
            return elements.ContainsKey(id);
        }

        public bool Any(Func<KeyValuePair<EntityId, ResourceAlias>, bool> predicate)
        {
            return elements.Any(predicate);
        }

        /// <summary>
        /// Returns null when nothing matches.
        /// </summary>
        public ResourceAlias Find(Func<KeyValuePair<EntityId, ResourceAlias>, bool> predicate)
        {
            var data = elements.FirstOrDefault(predicate);
            return !data.Equals(default(KeyValuePair<EntityId, ResourceAlias>)) ? data.Value : null;
        }

        public IEnumerable<ResourceAlias> Elements => elements.Values;

        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id; call Exists first.
        /// </summary>
        public ResourceAlias this[EntityId id] => elements[id];
    }
}
