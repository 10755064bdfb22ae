/*
 * Groups related (id, aggregate type) pairs under root ids, keeping one list per root inside a
 * list of pairs; Add merges into an existing root's list or creates it, and GetLocksFrom reads
 * that list back as an array.
 */
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class RelatedAggregateCollection
    {
        /// <summary>
        /// A plain list of pairs rather than a dictionary, so every lookup scans all entries.
        /// </summary>
        private IList<KeyValuePair<EntityId, List<KeyValuePair<EntityId, LockAggregateType>>>> info;

        public RelatedAggregateCollection()
        {
            info = new List<KeyValuePair<EntityId, List<KeyValuePair<EntityId, LockAggregateType>>>>();
        }

        public RelatedAggregateCollection(EntityId root, IEnumerable<KeyValuePair<EntityId, LockAggregateType>> related)
            : this()
        {
            Add(root, related);
        }

        public void Add(EntityId root, IEnumerable<KeyValuePair<EntityId, LockAggregateType>> related)
        {
            // Null means this root has no entry yet.
            var i = info.Where(kv => kv.Key == root).Select(kv => kv.Value).FirstOrDefault();

            if (i == null)
            {
                i = new List<KeyValuePair<EntityId, LockAggregateType>>();
                info.Add(new KeyValuePair<EntityId, List<KeyValuePair<EntityId, LockAggregateType>>>(root, i));
            }

            // Pairs are appended as given, so duplicates are kept.
            i.AddRange(related);
        }

        public IEnumerable<KeyValuePair<EntityId, LockAggregateType>> GetLocksFrom(EntityId root)
        {
            // Unknown roots yield an empty array; ToArray returns a copy, so later Adds do not
            // change it.
            return info.Where(i => i.Key == root).SelectMany(i => i.Value).ToArray();
        }
    }
}
