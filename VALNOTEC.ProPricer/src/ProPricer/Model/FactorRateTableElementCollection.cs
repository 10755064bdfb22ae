/*
 * Holds a rate table's elements and keeps a key index by Factor in step with every add, remove,
 * clear and dispose, so Find can locate an element by its factor without a scan. While the
 * collection is editing, Find refreshes the indexes first, so pending factor changes are seen.
 */
using System.Collections.Generic;

using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a collection of <see cref="FactorRateTableElement"/> objects.
	/// </summary>
	public sealed class FactorRateTableElementCollection : BusinessEntity<FactorRateTable, FactorRateTableElementCollection, FactorRateTableElement, FactorRateTableElementData, FactorRateTableElementDataBuffer, BOEditContext<FactorRateTableElementDataBuffer>>.BMCollection
	{
		/// <summary>
		/// Built in CoreInitializeItemStorage; the controller below supplies keys, handles and
		/// equality.
		/// </summary>
		internal BOKeyIndex<Factor, FactorRateTableElement> factorIndex;

		private FactorRateTableElementCollection()
		{
		}

		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			factorIndex = new BOKeyIndex<Factor, FactorRateTableElement>(FactorIndexController.Instance);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			factorIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			factorIndex.TrimToZero();
		}

		protected override void CoreAddItem(FactorRateTableElement item)
		{
			base.CoreAddItem(item);
			factorIndex.Add(item);
		}

		protected override void CoreRemoveItem(FactorRateTableElement item)
		{
			base.CoreRemoveItem(item);
			factorIndex.Remove(item);
		}

		public FactorRateTableElement Find(Factor factor)
		{
            // A null factor returns null at once, without opening the accessible scope or touching
            // the index.
            if (factor == null)
                return null;

			using (this.OpenAccessibleScope())
			{
				if (IsEditing())
				{
					EditManager.UpdateIndexes(this);
				}

				// Returns the first element under the factor, or null when none is indexed.
				foreach (FactorRateTableElement element in factorIndex.FindAll(factor))
                {
					return element;
				}

				return null;
			}
		}

		//#################################################################################################

		private sealed class FactorIndexController : IBOKeyIndexController<Factor, FactorRateTableElement>
		{
			public static readonly FactorIndexController Instance = new FactorIndexController();

			//#############################################################################################

			private FactorIndexController()
			{
			}

			public BOKeyIndex<Factor, FactorRateTableElement>.Handle GetHandle(FactorRateTableElement item)
			{
				return item.factorIndexHandle;
			}

			public void SetHandle(FactorRateTableElement item, BOKeyIndex<Factor, FactorRateTableElement>.Handle value)
			{
				item.factorIndexHandle = value;
			}

			public Factor GetKey(FactorRateTableElement item)
			{
				// An element without a data buffer is indexed under a null key.
				return item.DataBuffer == null ? null : item.DataBuffer.Factor;
			}

			public int GetHashCode(Factor key)
			{
				return key == null ? 0 : key.GetHashCode();
			}

			public bool Equals(Factor x, Factor y)
			{
				// Factors match by reference identity only.
				return ReferenceEquals(x, y);
			}
		}
	}
}
