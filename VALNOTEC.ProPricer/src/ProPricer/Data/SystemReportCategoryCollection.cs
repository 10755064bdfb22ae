/*
 * Read-only set of system report categories with two parallel indexes, one by enum key and one by
 * entity id. Only this assembly can create it or add to it. Count and enumeration come from the
 * key index.
 */
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data
{
	public sealed class SystemReportCategoryCollection : ICountedEnumerable<SystemReportCategory>
	{
		private KeyedSetBuffer<SystemReportCategory.Keys, SystemReportCategory> items = KeyProvider.CreateKeyedSetBuffer<SystemReportCategory.Keys, SystemReportCategory>();
		private KeyedSetBuffer<EntityId, SystemReportCategory> itemsById = IdProvider.CreateKeyedSetBuffer<EntityId, SystemReportCategory>();

		internal SystemReportCategoryCollection() {
		}

		/// <summary>
		/// Adds the item to both indexes so lookups by key and by id stay in step.
		/// </summary>
		internal void Add(SystemReportCategory item) {
			items.Add(item);
			itemsById.Add(item);
		}

		public int Count => items.Count;

		public IEnumerator<SystemReportCategory> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Returns null when no category has that key.
		/// </summary>
		public SystemReportCategory Find(SystemReportCategory.Keys key) => items.Find(key).GetValueOrDefault();
		public SystemReportCategory Find(EntityId id) => itemsById.Find(id).GetValueOrDefault();
	}
}
