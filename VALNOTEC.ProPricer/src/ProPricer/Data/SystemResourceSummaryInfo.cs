/*
 * Defines the fixed set of system resource summaries: one SystemResourceSummary per Keys member,
 * built once by the static constructor into the shared Items collection. Each entry takes its id
 * from the GUID in its member's IdAttribute and its Name and Description from ResourceSummaryInfo
 * entries named after the key. SystemResourceSummaryCollection indexes the entries by key and by
 * id, and only this assembly can add to it.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
    public sealed class SystemResourceSummary : IKeyProvider<SystemResourceSummary.Keys>, IIdProvider
    {
        public static readonly SystemResourceSummaryCollection Items;
        public enum Keys
        {
            [IdAttribute("3DF6C160-870C-447f-B62B-06A75A0EE841")]
            ByType = 0,

            [IdAttribute("A9D0AB4F-66CA-4a93-A602-AAA874242400")]
            ByResource = 1,

            [IdAttribute("1650954C-4CE3-4e2f-A37C-EEA1FEA2A87A")]
            ByBurdenPool = 2,

            [IdAttribute("B31C2C0E-0124-400f-86F2-88DEC6CCFFA5")]
            ByClass = 3,

            [IdAttribute("72D393F1-32BA-4b55-8715-412748B3BCC0")]
            ByTypeBurdenPool = 4,

            [IdAttribute("A9A44EFC-BC01-45a1-A828-83357A7E4A62")]
            ByTypeClass = 5,

            [IdAttribute("796163A9-4532-4a2e-9461-0BC829C9114E")]
            BySourceType = 6,

            [IdAttribute("72EB8D8F-2946-433c-843A-8F25F68F52AE")]
            ByTypeSummarizedNonLabor = 7,
        }

        /// <summary>
        /// The private constructor leaves the static constructor as the only producer of instances.
        /// Resource entry names are the name EnumDescriptor returns for the key plus "_Name" or
        /// "_Description", and each looked-up entry is cast to string.
        /// </summary>
        private SystemResourceSummary(EntityId id, Keys key)
        {
            Id = id;
            Key = key;
            var name = EnumDescriptor.GetName(key);
            Name = (string)ResourceSummaryInfo.GetEntry(name + "_Name");
            Description = (string)ResourceSummaryInfo.GetEntry(name + "_Description");
        }

        public EntityId Id { get; }
        public Keys Key { get; }
        public string Name { get; }
        public string Description { get; }

        /// <summary>
        /// Runs once, before Items is first read. Every Keys member needs an IdAttribute, because
        /// its GUID is read for each enumerated value and cast to EntityId as that entry's id.
        /// </summary>
        static SystemResourceSummary()
        {
            Items = new SystemResourceSummaryCollection();
            foreach (var item in EnumDescriptor.GetValues<Keys>())
            {
                var id = EnumDescriptor.GetAttribute<IdAttribute>(item).Value;
                Items.Add(new SystemResourceSummary((EntityId)id, item));
            }
        }
    }

    public sealed class SystemResourceSummaryCollection : ICountProvider, IReadOnlyCollection<SystemResourceSummary>
    {
        private KeyedSetBuffer<SystemResourceSummary.Keys, SystemResourceSummary> items = KeyProvider.CreateKeyedSetBuffer<SystemResourceSummary.Keys, SystemResourceSummary>();
        private KeyedSetBuffer<EntityId, SystemResourceSummary> itemsById = IdProvider.CreateKeyedSetBuffer<EntityId, SystemResourceSummary>();
        internal SystemResourceSummaryCollection() { }
        /// <summary>
        /// Adds the item to both indexes, so lookups by key and by id find the same items.
        /// </summary>
        internal void Add(SystemResourceSummary item)
        {
            items.Add(item);
            itemsById.Add(item);
        }
        public int Count { get { return items.Count; } }
        public IEnumerator<SystemResourceSummary> GetEnumerator() { return (IEnumerator<SystemResourceSummary>)items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public SystemResourceSummary Find(SystemResourceSummary.Keys key)
        {
            return KeyedSet.Find(items, key).GetValueOrDefault();
        }
        public SystemResourceSummary Find(EntityId id)
        {
            return KeyedSet.Find(itemsById, id).GetValueOrDefault();
        }
    }
}
