/*
 * Stores a band rate table's elements and keeps a secondary index keyed by rate band in step with
 * the item storage. Add, remove, clear and dispose each update the index alongside the base
 * storage. Find looks elements up through that index, refreshing it during edits. Deletes run
 * inside a usage-resolver scope and process items in dependency order.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class BandRateTableElementCollection : BusinessEntity<BandRateTable, BandRateTableElementCollection, BandRateTableElement, BandRateTableElementData, BandRateTableElementDataBuffer, BOEditContext<BandRateTableElementDataBuffer>>.BMCollection
	{
		/// <summary>
		/// Created in CoreInitializeItemStorage, so it exists only after storage initialisation;
		/// the add and remove overrides depend on that.
		/// </summary>
		internal BOKeyIndex<RateBand, BandRateTableElement> rateBandIndex;

		#region Constructors

		private BandRateTableElementCollection()
		{} // Factory-only

		#endregion
		#region Methods - Item Storage Domain [override]

		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			// The index controller stores each element's handle on the element itself.
			this.rateBandIndex = new BOKeyIndex<RateBand, BandRateTableElement>(RateBandIndexController.Instance);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			this.rateBandIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			// Clear only empties the index, while disposal also trims its capacity to zero.
			this.rateBandIndex.TrimToZero();
		}

		#endregion
		#region Methods - Item Storage Operations [override]

		protected override void CoreAddItem(BandRateTableElement item)
		{
			base.CoreAddItem(item);
			// Items are indexed under the rate band in their data buffer at the time they are
			// added.
			this.rateBandIndex.Add(item);
		}

		protected override void CoreRemoveItem(BandRateTableElement item)
		{
			base.CoreRemoveItem(item);
			this.rateBandIndex.Remove(item);
		}

		#endregion
		#region Methods - Elements

		public BandRateTableElement Find(RateBand rateBand)
		{
			// A null rate band returns null without opening an accessible scope.
			if(rateBand == null)
				return null;

			using(this.OpenAccessibleScope())
				return this.FindInternal(rateBand);
		}

		internal BandRateTableElement FindInternal(RateBand rateBand)
		{
			// During an edit, indexes are refreshed first so lookups see rate bands changed by
			// pending edits.
			if(this.IsEditing())
				this.EditManager.UpdateIndexes(this);

			// Return 1st item only
			var handles = this.rateBandIndex.FindAll(rateBand);
			foreach(var item in handles)
				return item;
			return null;
		}

		protected override void Delete(IReadOnlyList<BandRateTableElement> items)
		{
			// The scope is opened with a resolver built from the items being deleted, and the
			// deletion runs in the order derived from ElementDependency.
			using(EditClient.CurrentScope.Open(DeleteUsageResolver.Create(items)))
				base.Delete(items.DependenceOrder(ElementDependency));
		}

		#endregion
		#region Element Dependency Function

		/// <summary>
		/// Matches the dependency function in BandRateTable: composite elements depend on their
		/// base elements, and other types have none.
		/// </summary>
		private static IEnumerable<BandRateTableElement> ElementDependency(BandRateTableElement element)
		{
			if(element.Type == BandRateTableElementType.Composite)
			{
				foreach(var child in element.CompositeRates.BaseElements.items)
					yield return child.Element;
			}
		}

		#endregion
		#region RateBandIndexController

		private sealed class RateBandIndexController : IBOKeyIndexController<RateBand, BandRateTableElement>
		{
			public static readonly RateBandIndexController Instance = new RateBandIndexController();
			private RateBandIndexController()
			{}

			public BOKeyIndex<RateBand, BandRateTableElement>.Handle GetHandle(BandRateTableElement item)
			{
				return item.rateBandIndexHandle;
			}

			public void SetHandle(BandRateTableElement item, BOKeyIndex<RateBand, BandRateTableElement>.Handle value)
			{
				item.rateBandIndexHandle = value;
			}

			public RateBand GetKey(BandRateTableElement item)
			{
				// An element without a data buffer is indexed under a null key, which hashes to 0.
				return item.DataBuffer == null ? null : item.DataBuffer.RateBand;
			}

			public int GetHashCode(RateBand key)
			{
				return key == null ? 0 : key.GetHashCode();
			}

			public bool Equals(RateBand x, RateBand y)
			{
				// Keys match by reference identity only, so two distinct RateBand instances never
				// share an entry.
				return (object)x == (object)y;
			}
		}

		#endregion
	}
}
