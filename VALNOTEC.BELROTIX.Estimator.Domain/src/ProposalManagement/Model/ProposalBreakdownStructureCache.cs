/*
 * In-memory lookup of PBS elements by id, backed by a dictionary that callers fill with Add or
 * AddRange and empty with Clear. Adding an id that is already present replaces the stored element
 * instead of throwing, so the last write for an id wins, including duplicates within one AddRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class ProposalBreakdownStructureCache : IProposalBreakdownStructureCache
    {
        private IDictionary<EntityId, ProposalBreakdownStructure> elements;

        public ProposalBreakdownStructureCache()
        {
            elements = new Dictionary<EntityId, ProposalBreakdownStructure>();
        }

        public void Add(EntityId id, ProposalBreakdownStructure info)
        {
            elements[id] = info;
        }

        public void AddRange(IEnumerable<KeyValuePair<EntityId, ProposalBreakdownStructure>> collection)
        {
            foreach (var element in collection)
            {
                elements[element.Key] = element.Value;
            }
        }

        public int Count => elements.Count;

        public bool Exists(EntityId id) => elements.ContainsKey(id);

        public bool Any(Func<KeyValuePair<EntityId, ProposalBreakdownStructure>, bool> predicate) => elements.Any(predicate);

        /// <summary>
        /// Returns the element of a pair that matches predicate, or null when no pair matches.
        /// </summary>
        public ProposalBreakdownStructure Find(Func<KeyValuePair<EntityId, ProposalBreakdownStructure>, bool> predicate)
        {
            var element = elements.FirstOrDefault(predicate);

            if (!element.Equals(default(KeyValuePair<Guid, ProposalBreakdownStructure>)))
            {
                return element.Value;
            }

            return null;
        }

        /// <summary>
        /// Live view of the dictionary's values, so it reflects later Add and Clear calls.
        /// </summary>
        public IEnumerable<ProposalBreakdownStructure> Elements => elements.Values;

        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id; call Exists first when the id may be
        /// absent.
        /// </summary>
        public ProposalBreakdownStructure this[EntityId id] => elements[id];
    }
}
