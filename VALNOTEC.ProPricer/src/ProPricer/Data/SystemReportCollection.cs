/*
 * Holds SystemReport items under two indexes, one by SystemReport.Keys and one by EntityId, and
 * each Find looks up its own buffer through KeyedSet.Find. The assembly-internal Add writes each
 * item to both buffers in turn, so the two lookups cover the same items. Count and enumeration
 * read only the key-indexed buffer.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
    public sealed class SystemReportCollection : ICountProvider, IReadOnlyCollection<SystemReport>
    {
        private KeyedSetBuffer<SystemReport.Keys, SystemReport> items = KeyProvider.CreateKeyedSetBuffer<SystemReport.Keys, SystemReport>();
        private KeyedSetBuffer<EntityId, SystemReport> itemsById = IdProvider.CreateKeyedSetBuffer<EntityId, SystemReport>();
        internal SystemReportCollection() { }
        internal void Add(SystemReport item)
        {
            items.Add(item);
            itemsById.Add(item);
        }
        public int Count { get { return items.Count; } }
        public IEnumerator<SystemReport> GetEnumerator() { return (IEnumerator<SystemReport>)items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public SystemReport Find(SystemReport.Keys key)
        {
            return KeyedSet.Find(items, key).GetValueOrDefault();
        }
        public SystemReport Find(EntityId id)
        {
            return KeyedSet.Find(itemsById, id).GetValueOrDefault();
        }
    }
}
