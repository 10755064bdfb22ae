/*
 * In-memory map from EntityId to AccessTag that starts empty and is filled through Add or
 * AddRange. Callers look tags up through Exists, the indexer, or predicate searches over the
 * key/value pairs.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public class AccessTagCache : IAccessTagCache
    {
        private IDictionary<EntityId, AccessTag> elements;

        public AccessTagCache()
        {
            elements = new Dictionary<EntityId, AccessTag>();
        }

        /// <summary>
        /// Assigns through the indexer, so adding an id that is already present replaces the stored
        /// tag instead of throwing.
        /// </summary>
        public void Add(EntityId id, AccessTag info)
        {
            elements[id] = info;
        }

        /// <summary>
        /// The same overwrite rule applies here: if the collection repeats a key, the last pair
        /// wins.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<EntityId, AccessTag>> collection)
        {
            foreach (var item in collection)
            {
                elements[item.Key] = item.Value;
            }
        }

        public int Count => elements.Count;

        public bool Exists(EntityId id)
        {
            return elements.ContainsKey(id);
        }

        public bool Any(Func<KeyValuePair<EntityId, AccessTag>, bool> predicate) => elements.Any(predicate);

        /// <summary>
        /// Returns the value of the first pair that matches the predicate. When nothing matches,
        /// FirstOrDefault yields a default pair whose Value is null, so null comes back.
        /// </summary>
        public AccessTag Find(Func<KeyValuePair<EntityId, AccessTag>, bool> predicate)
        {
            var found = elements.FirstOrDefault(predicate);
            if (!found.Equals(default(KeyValuePair<Guid, AccessTag>)))
            {
                return found.Value;
            }

            return null;
        }

        public IEnumerable<AccessTag> Elements => elements.Values;

        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id, so call Exists first when the id may be
        /// missing.
        /// </summary>
        public AccessTag this[EntityId id] => elements[id];
    }
}
