/*
 * A collection of scheduled rate overrides with a second index keyed by each override's scheduled
 * rate table element. The index is kept in step with the base item storage. The collection is its
 * own IMapper, so the index gets each item's key from its element. Copying rebuilds the target by
 * matching elements by name in the target's scheduled rate table. SetScheduledRate re-keys an item
 * inside a synchronization scope.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.Core.Extensions;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	using BMCollection = VALNOTEC.ProPricer.Model.ScheduledRateOverrideCollection;
	using BMObject = VALNOTEC.ProPricer.Model.ScheduledRateOverride;
	using BOEditContext = BOEditContext<ScheduledRateOverrideDataBuffer>;

	public sealed class ScheduledRateOverrideCollection :
		Core.EntityModels.RateOverride<ScheduledRateOverrideCollection, ScheduledRateOverride, ScheduledRateOverrideData, ScheduledRateOverrideDataBuffer, BOEditContext>.BMCollection,
		IMapper<ScheduledRateOverride, ScheduledRateTableElement>
	{
		#region Fields

		/// <summary>
		/// Created in CoreInitializeItemStorage, cleared with the storage, and set to null when the
		/// storage is disposed.
		/// </summary>
		private KeyedSetBuffer<ScheduledRateTableElement, ScheduledRateOverride> scheduledRateElementIndex;

		#endregion

		#region Construction

		private ScheduledRateOverrideCollection()
		{
		}

		#endregion

		#region Overrides

		#region Management

		/// <summary>
		/// Adding needs a scheduled rate table, and either no direct rate table or one whose type
		/// is not fully burdened; a fully burdened direct table blocks it.
		/// </summary>
		protected override bool IsAddableCore() =>
			(Parent.DirectRateTable == null || !Parent.DirectRateTable.Type.IsFullyBurdened()) && Parent.ScheduledRateTable != null;

		#endregion

		public ScheduledRateOverride AddNew(IEditClient client, ScheduledRateTableElement element) => AddNewCore(client, element);

		ScheduledRateTableElement IMapper<ScheduledRateOverride, ScheduledRateTableElement>.Map(ScheduledRateOverride source) => source.ScheduledRateTableElement;

		#region Item storage

		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			scheduledRateElementIndex = new KeyedSetBuffer<ScheduledRateTableElement, ScheduledRateOverride>(capacity, this);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			scheduledRateElementIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			scheduledRateElementIndex = null;
		}

		#endregion

		protected override void CoreAddItem(ScheduledRateOverride item)
		{
			base.CoreAddItem(item);
			// Indexed after the base add, under the key that Map returns for the item.
			scheduledRateElementIndex.Add(item);
		}

		protected override void CoreRemoveItem(ScheduledRateOverride item)
		{
			base.CoreRemoveItem(item);
			// Removed from the index by the item's current element.
			scheduledRateElementIndex.Remove(item.ScheduledRateTableElement);
		}

		#endregion

		#region Quering

		public ScheduledRateOverride Find(ScheduledRateTableElement element)
		{
			// Public lookups open an accessible scope; FindInternal skips it for code that already
			// runs inside one.
			using (OpenAccessibleScope())
				return FindInternal(element);
		}

		/// <summary>
		/// Returns the default value when no override exists for the element.
		/// </summary>
		internal ScheduledRateOverride FindInternal(ScheduledRateTableElement element) => scheduledRateElementIndex.Find(element).GetValueOrDefault();

		#endregion

		#region Inter-collection operations

		protected override void CopyToCore(ScheduledRateOverrideCollection target)
		{
			// The target is emptied first, so the copy replaces its overrides rather than merging
			// with them.
			target.DeleteAll();

			foreach (var aItem in this.ItemsToCopy())
			{
				var aNewItem = target.CreateOverride(aItem.ScheduledRateTableElement);

				try
				{
					// Each new item is committed on success; on failure its edit is cancelled and
					// the exception is rethrown, while items copied earlier stay in place.
					aItem.CopyTo(aNewItem);
					aNewItem.EndEdit();
				}
				catch
				{
					aNewItem.CancelEdit();
					throw;
				}
			}
		}

		#endregion

		#region Validation

		#region Utility

		private ScheduledRateOverride CreateOverride(ScheduledRateTableElement schedRate)
		{
			// The element is found by name in this collection's parent table, which lets a copy
			// match elements from a different proposal.
			var aNewSchedRate = Parent.ScheduledRateTable.Elements.Find(schedRate.Name);
			return AddNew(null, Optional.Value(aNewSchedRate));
		}

		internal void SetScheduledRate(ScheduledRateTableElement newElement, ScheduledRateOverride item)
		{
			using (this.OpenSynchronizationScope())
			{
				// The item must belong to this proposal and the new element to its scheduled rate
				// table; otherwise InvalidOperationException is thrown.
				if (newElement == null || item == null || item.Parent != ParentProposal || newElement.Parent != ParentProposal.ScheduledRateTable)
					throw new InvalidOperationException();
				// The old key must be removed before the element changes, because the index is
				// keyed by the old element; an item that is not indexed throws.
				if (!scheduledRateElementIndex.Remove(item.ScheduledRateTableElement))
					throw new InvalidOperationException();
				item.ScheduledRateTableElement = newElement;
				// Re-added under the new element, so later Find calls locate it by that element.
				scheduledRateElementIndex.Add(item);
			}
		}

		#endregion

		#endregion
	}
}
