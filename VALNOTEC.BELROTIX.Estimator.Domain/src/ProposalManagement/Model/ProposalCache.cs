/*
 * Keeps proposals in memory in one dictionary keyed by EntityId, which every member reads or
 * writes. Adds go through the indexer, so a repeated id replaces its proposal rather than failing.
 * Reads are by exact id or by a predicate over id/proposal pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using Entry = KeyValuePair<EntityId, Proposal>;

    public class ProposalCache : IProposalCache
    {
        private IDictionary<EntityId, Proposal> elements;

        public ProposalCache()
        {
            elements = new Dictionary<EntityId, Proposal>();
        }

        /// <summary>
        /// A repeated id overwrites the stored proposal and leaves Count unchanged.
        /// </summary>
        public void Add(EntityId id, Proposal info)
        {
            elements[id] = info;
        }

        /// <summary>
        /// When entries share a key, the later one wins.
        /// </summary>
        public void AddRange(IEnumerable<Entry> collection)
        {
            foreach (var entry in collection)
            {
                elements[entry.Key] = entry.Value;
            }
        }

        public int Count { get { return elements.Count; } }

        public bool Exists(EntityId id)
        {
            return elements.ContainsKey(id);
        }

        public bool Any(Func<Entry, bool> predicate)
        {
            return elements.Any(predicate);
        }

        public Proposal Find(Func<Entry, bool> predicate)
        {
            // With no match, FirstOrDefault yields the default pair, and that case is mapped to a
            // null return.
            var entry = elements.FirstOrDefault(predicate);
            if (!entry.Equals(default(Entry)))
            {
                return entry.Value;
            }
            return null;
        }

        public IEnumerable<Proposal> Elements
        {
            get { return elements.Values; }
        }

        public void Clear()
        {
            elements.Clear();
        }

        public Proposal this[EntityId id]
        {
            get
            {
                // A missing id throws KeyNotFoundException, so callers that are unsure should use
                // Exists or Find.
                return elements[id];
            }
        }
    }
}
