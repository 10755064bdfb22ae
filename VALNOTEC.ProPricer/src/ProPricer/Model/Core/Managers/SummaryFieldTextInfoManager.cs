/*
 * Keeps a Proposal's summary field text infos in a fixed two-slot array indexed by task text
 * category, so the base single-item accessors are unsupported. The slots are filled either all at
 * once by InitializeNew or by a Loader built through PrepareLoader. While that loader is active,
 * lookups by id or category are answered from its dataset, and any record not yet materialized is
 * created on demand. The manager also passes task, value and visibility changes on to each info's
 * elements, and it registers itself to apply external updates to infos that are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class SummaryFieldTextInfoManager : BOManager<Proposal, SummaryFieldTextInfo>,
		IEntityModificationService<SummaryFieldTextInfo, SummaryFieldTextInfoData>
	{
		public SummaryFieldTextInfoManager() { }

		/// <summary>
		/// Slot i holds the info for category i + 1; see GetIndex.
		/// </summary>
		private readonly SummaryFieldTextInfo[] items = new SummaryFieldTextInfo[2];
		/// <summary>
		/// Set by a Loader's constructor and cleared when that loader is disposed. While it is
		/// non-null, TryResolve answers from the loader instead of the slots.
		/// </summary>
		private Loader activeLoader;
		internal SummaryFieldTextElementManager element;

		internal ProposalEntityManager ParentManager => (ProposalEntityManager)base.ParentManager;
		internal Proposal Parent => ParentManager.Item;

		/// <summary>
		/// Loaded means no load is in progress and the first slot is filled.
		/// </summary>
		internal bool IsLoaded => activeLoader == null && items[0] != null;

		protected override void Initialize()
		{
			base.Initialize();
			RegisterModificationService<IEntityModificationService<SummaryFieldTextInfo, SummaryFieldTextInfoData>>(this);
		}

		/// <summary>
		/// Because the manager holds more than one item, the single-item accessors below throw
		/// NotSupported.
		/// </summary>
		internal sealed override bool IsSingleItemManager => false;

		protected sealed override SummaryFieldTextInfo GetItemCore() { throw NotSupported(); }

		protected sealed override SummaryFieldTextInfo ResolveItemCore() { throw NotSupported(); }

		internal override IEnumerable<SummaryFieldTextInfo> GetItems()
		{
			return items.Where(item => item != null);
		}

		internal override SummaryFieldTextInfo FindCore(EntityId id)
		{
			foreach (var item in items)
			{
				if (item != null && item.Id == id)
					return item;
			}
			return null;
		}

		protected override SummaryFieldTextInfo TryResolve(EntityId id)
		{
			if (activeLoader == null) return FindCore(id);
			return activeLoader.TryResolve(id);
		}

		/// <summary>
		/// Categories start at 1. Category 1 maps to slot 0 and category 2 to slot 1. A value of 0
		/// gives -1, and values above 2 fall past the end, so either one makes the array access
		/// throw.
		/// </summary>
		private static int GetIndex(TaskTextCategory type)
		{
			return (byte)type - 1;
		}

		/// <summary>
		/// Returns the slot itself by reference, so callers such as the Loader can fill it in
		/// place.
		/// </summary>
		internal ref SummaryFieldTextInfo GetItem(TaskTextCategory type)
		{
			return ref items[GetIndex(type)];
		}

		/// <summary>
		/// Throws when no info exists for the category, whether the lookup is made in the slots or
		/// in the active loader's dataset.
		/// </summary>
		internal SummaryFieldTextInfo ResolveItem(TaskTextCategory type)
		{
			var result = TryResolve(type);
			if (result != null) return result;
			throw InvalidOperation();
		}

		/// <summary>
		/// The lookup runs inside the proposal's accessible scope, which is disposed when it
		/// returns. Unlike the overload above, this one returns null instead of throwing.
		/// </summary>
		public SummaryFieldTextInfo ResolveItem(Proposal parent, TaskTextCategory type)
		{
			using (parent.OpenAccessibleScope())
				return TryResolve(type);
		}

		private SummaryFieldTextInfo TryResolve(TaskTextCategory type)
		{
			if (activeLoader == null) return GetItem(type);
			return activeLoader.TryResolve(type);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SummaryFieldTextElementManager Element => GetSubManager(ref element);

		/// <summary>
		/// Constructing the Loader registers it as the active loader straight away, before the
		/// loader is executed.
		/// </summary>
		internal BOLoader PrepareLoader(DataContainer<DataRecord<SummaryFieldTextInfoData>> dataset)
		{
			return new Loader(this, dataset);
		}

		/// <summary>
		/// Creates one new info for each slot, with categories 1 and 2, and overwrites whatever the
		/// slots held.
		/// </summary>
		internal void InitializeNew()
		{
			for (var i = 0; i < items.Length; i++)
				items[i] = new SummaryFieldTextInfo(Parent, (TaskTextCategory)(byte)(i + 1));
		}

		/// <summary>
		/// Each slot is handed to CoreComponent.Dispose by reference.
		/// </summary>
		protected sealed override void DisposeContent(Proposal parent)
		{
			for (var i = 0; i < items.Length; i++)
				CoreComponent.Dispose(ref items[i]);
		}

		/// <summary>
		/// Updates are ignored until the infos are loaded. After that, each record's data is
		/// applied to the loaded info with the same id.
		/// </summary>
		void IEntityModificationService<SummaryFieldTextInfo, SummaryFieldTextInfoData>.UpdateEntities(DataContainer<DataRecord<SummaryFieldTextInfoData>> dataSet)
		{
			if (!IsLoaded) return;
			foreach (var dr in dataSet)
				FindCore(dr.Id).ApplyExternalUpdate(dr.Data);
		}

		/// <summary>
		/// Creation requests have no effect here.
		/// </summary>
		void IEntityModificationService<SummaryFieldTextInfo, SummaryFieldTextInfoData>.CreateEntities(DataContainer<DataRecord<SummaryFieldTextInfoData>> dataSet, DataContainer<EntityId> parentIdSet)
		{ }

		/// <summary>
		/// Deletion is not supported and throws.
		/// </summary>
		void IEntityModificationService<SummaryFieldTextInfo, SummaryFieldTextInfoData>.DeleteEntities(DataContainer<EntityId> idSet)
		{ throw NotSupported(); }

		protected override void UnloadContent(Proposal parent) { DisposeContent(parent); }

		/// <summary>
		/// Only infos bound to the changed field pass the change on. Infos whose elements are null
		/// are skipped.
		/// </summary>
		internal void OnValuesChanged(SummaryFieldDefinition field, CoreCollectionChangeReason reason, ISummaryFieldValue value)
		{
			foreach (var textInfo in GetItems())
			{
				if (textInfo.FieldInternal == field)
					textInfo.elements?.OnValuesChanged(reason, value);
			}
		}

		/// <summary>
		/// For an info with no field, the task is passed on as a value change. For an info bound to
		/// a field, it is passed on as a task change.
		/// </summary>
		internal void OnTasksChanged(CoreCollectionChangeReason reason, Task task)
		{
			foreach (var textInfo in GetItems())
			{
				if (textInfo.FieldInternal == null)
					textInfo.elements?.OnValuesChanged(reason, task);
				else
					textInfo.elements?.OnTasksChanged(reason, task);
			}
		}

		/// <summary>
		/// Uses the same split as OnTasksChanged: infos with no field get a value visibility
		/// change, and the others get a task visibility change.
		/// </summary>
		internal void OnTaskVisibleStateChanged(Task task)
		{
			foreach (var textInfo in GetItems())
			{
				if (textInfo.FieldInternal == null)
					textInfo.elements?.OnValueVisibleStateChanged(task);
				else
					textInfo.elements?.OnTaskVisibleStateChanged(task);
			}
		}

		/// <summary>
		/// Loops over the raw slots and uses Elements directly, so both slots must be filled. Every
		/// info bound to the field processes the title table change within the given transaction.
		/// </summary>
		internal void ProcessTitleTableChange(SummaryFieldDefinition field, Transaction transaction)
		{
			foreach (var item in items)
			{
				if (item.FieldInternal == field)
					item.Elements.ProcessFieldTitleTableChange(transaction);
			}
		}

		/// <summary>
		/// True as soon as either slot is bound to the field.
		/// </summary>
		internal bool IsUsed(SummaryFieldDefinition field)
		{
			foreach (var item in items)
			{
				if (item.FieldInternal == field)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A standard value counts as used only when an info bound to the value's parent field
		/// holds an element for it that has content.
		/// </summary>
		internal bool IsUsed(SummaryFieldStandardValue value)
		{
			foreach (var item in items)
			{
				if (item.FieldInternal == value.Parent && (item.Elements.FindInternal(value)?.HasContent ?? false))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Materializes infos from a record set on demand. Each lookup fills the matching slot if
		/// it is empty, and executing the loader fills the slots for every record.
		/// </summary>
		private sealed class Loader : BOLoader
		{
			private readonly SummaryFieldTextInfoManager target;
			private readonly DataContainer<DataRecord<SummaryFieldTextInfoData>> dataSet;

			public Loader(SummaryFieldTextInfoManager target, DataContainer<DataRecord<SummaryFieldTextInfoData>> dataSet)
			{
				this.target = target;
				this.dataSet = dataSet;
				// Registration makes the manager's TryResolve calls go through this loader until
				// DisposeCore runs.
				target.activeLoader = this;
			}

			public SummaryFieldTextInfo TryResolve(EntityId id)
			{
				foreach (var dr in dataSet)
				{
					if (dr.Id == id) return GetOrLoad(dr);
				}
				return null;
			}

			/// <summary>
			/// Matches on the record's category instead of its id.
			/// </summary>
			public SummaryFieldTextInfo TryResolve(TaskTextCategory type)
			{
				foreach (var dr in dataSet)
				{
					if (dr.Data.Type == type) return GetOrLoad(dr);
				}
				return null;
			}

			protected override void ExecuteCore()
			{
				foreach (var dr in dataSet)
					GetOrLoad(dr);
			}

			/// <summary>
			/// A slot that is already filled is kept. A record resolved earlier by a lookup is
			/// therefore not created twice, and if two records share a category, the first one
			/// materialized stays.
			/// </summary>
			private SummaryFieldTextInfo GetOrLoad(DataRecord<SummaryFieldTextInfoData> dr)
			{
				ref var item = ref target.GetItem(dr.Data.Type);
				if (item == null)
					item = new SummaryFieldTextInfo(target.Parent, dr);
				return item;
			}

			/// <summary>
			/// Clearing the active loader switches lookups back to the slots.
			/// </summary>
			protected override void DisposeCore()
			{
				target.activeLoader = null;
			}
		}
	}
}
