/*
 * Extends a table's element collection with a key index from work schedule to element, kept in
 * step with each add, remove, clear and dispose of item storage. Find uses this index to return
 * the first element for a schedule. The controller stores each element's index handle on the
 * element itself and keys it by the buffer's WorkSchedule, compared with ==.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class WorkScheduleTableElementCollection : BusinessEntity<WorkScheduleTable, WorkScheduleTableElementCollection, WorkScheduleTableElement, WorkScheduleTableElementData, WorkScheduleTableElementDataBuffer, BOEditContext<WorkScheduleTableElementDataBuffer>>.BMCollection
	{
		private WorkScheduleTableElementCollection()
		{ }


		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);

			// The index is created along with the storage, so it exists before any item is added.
			workScheduleIndex = new BOKeyIndex<WorkSchedule, WorkScheduleTableElement>(WorkScheduleIndexController.Instance);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();

			workScheduleIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();

			// Disposal trims the index to zero, whereas clearing only empties it.
			workScheduleIndex.TrimToZero();
		}


		protected override void CoreAddItem(WorkScheduleTableElement item)
		{
			base.CoreAddItem(item);

			workScheduleIndex.Add(item);
		}

		protected override void CoreRemoveItem(WorkScheduleTableElement item)
		{
			base.CoreRemoveItem(item);

			workScheduleIndex.Remove(item);
		}


		public WorkScheduleTableElement Find(WorkSchedule workSchedule)
		{
			// A null schedule returns null without opening a scope or touching the index.
			if (workSchedule == null) return null;

			using (OpenAccessibleScope())
			{
				// While editing, the indexes are refreshed so that keys changed in edited buffers
				// are found.
				if (IsEditing()) EditManager.UpdateIndexes(this);

				// Only the first match is returned, even if several elements share the schedule.
				using (BOKeyIndex<WorkSchedule, WorkScheduleTableElement>.Enumerator enumerator = workScheduleIndex.FindAll(workSchedule).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						return enumerator.Current;
					}
				}

				return null;
			}
		}

		private sealed class WorkScheduleIndexController : IBOKeyIndexController<WorkSchedule, WorkScheduleTableElement>
		{
			private WorkScheduleIndexController()
			{ }

			public BOKeyIndex<WorkSchedule, WorkScheduleTableElement>.Handle GetHandle(WorkScheduleTableElement item)
			{
				return item.workScheduleIndexHandle;
			}

			public void SetHandle(WorkScheduleTableElement item, BOKeyIndex<WorkSchedule, WorkScheduleTableElement>.Handle value)
			{
				item.workScheduleIndexHandle = value;
			}

			public WorkSchedule GetKey(WorkScheduleTableElement item)
			{
				// An element without a data buffer is keyed under null, which hashes to 0.
				return item.DataBuffer?.WorkSchedule;
			}

			public int GetHashCode(WorkSchedule key)
			{
				return (key != null) ? key.GetHashCode() : 0;
			}

			public bool Equals(WorkSchedule x, WorkSchedule y)
			{
				return (x == y);
			}

			public static readonly WorkScheduleIndexController Instance = new WorkScheduleIndexController();
		}


		internal BOKeyIndex<WorkSchedule, WorkScheduleTableElement> workScheduleIndex;
	}
}
