/*
 * Keeps tasks in memory, keyed by EntityId, behind ITaskCache. Add and AddRange overwrite an
 * existing key instead of throwing, so the last value wins. Lookups go by key through Exists and
 * the indexer, or by a predicate over key-value pairs through Any and Find.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class TaskCache : ITaskCache
    {
        private IDictionary<EntityId, Task> elements;

        public TaskCache()
        {
            this.elements = new Dictionary<EntityId, Task>();
        }

        /// <summary>
        /// Indexer assignment replaces silently: adding id A with task T1 and then T2 leaves T2.
        /// </summary>
        public void Add(EntityId id, Task info)
        {
            elements[id] = info;
        }

        public void AddRange(IEnumerable<KeyValuePair<EntityId, Task>> collection)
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

        public bool Any(Func<KeyValuePair<EntityId, Task>, bool> predicate)
        {
            return elements.Any(predicate);
        }

        public Task Find(Func<KeyValuePair<EntityId, Task>, bool> predicate)
        {
            var data = elements.FirstOrDefault(predicate);
            // When no pair matches, FirstOrDefault gives a pair whose Value is null, so Find
            // yields null.
            return !data.Equals(default(KeyValuePair<Guid, Task>)) ? data.Value : null;
        }

        public IEnumerable<Task> Elements => elements.Values;

        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// An absent id throws KeyNotFoundException, so check Exists first when presence is
        /// uncertain.
        /// </summary>
        public Task this[EntityId id] => elements[id];
    }
}
