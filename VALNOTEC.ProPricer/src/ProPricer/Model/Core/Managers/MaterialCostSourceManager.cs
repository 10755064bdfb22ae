using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// Loads a material's cost sources (quotes, purchase orders and other costs) into its
	/// MaterialCostSourceCollection and hands each record to the manager of its type. The typed
	/// managers are sub-managers of the material manager, since their items have the material as
	/// parent; the notes of the cost sources are a sub-manager of this one.
	/// </summary>
	internal sealed class MaterialCostSourceManager : BOManager<IMaterial,MaterialCostSourceCollection,IMaterialCostSource>, IEntityModificationService<MaterialCostSource,MaterialCostSourceData>, IDataService
	{
		const CoreDataFlags DefaultDataFlags = CoreDataFlags.Master|CoreDataFlags.Detail|CoreDataFlags.CustomFields;

		QuoteManager quoteManager;
		PurchaseOrderManager purchaseOrderManager;
		OtherCostManager otherCostManager;
		MaterialCostSourceNotesManager notesManager;

		MaterialCostSourceManager() {}

		protected override void Initialize()
		{
			base.Initialize();
			RootManager.RegisterModificationService<IEntityModificationService<MaterialCostSource,MaterialCostSourceData>>(this);
		}

		internal new MaterialManager ParentManager
		{
			get { return (MaterialManager)base.ParentManager; }
		}

		/// <summary>
		/// Only typed managers that already exist contribute items.
		/// </summary>
		internal override IEnumerable<IMaterialCostSource> GetItems()
		{
			IEnumerable<IMaterialCostSource> items = Enumerable.Empty<IMaterialCostSource>();
			if(quoteManager != null)
				items = items.Concat(quoteManager.GetItems());
			if(purchaseOrderManager != null)
				items = items.Concat(purchaseOrderManager.GetItems());
			if(otherCostManager != null)
				items = items.Concat(otherCostManager.GetItems());
			return items;
		}

		#region Collection Management

		protected override MaterialCostSourceCollection GetCollectionValue(IMaterial parent)
		{
			return ((IMaterialClass)parent).costSources;
		}

		protected override void SetCollectionValue(IMaterial parent,MaterialCostSourceCollection value)
		{
			((IMaterialClass)parent).costSources = value;
		}

		protected override void InitializeCollection(MaterialCostSourceCollection target,IMaterial parent)
		{
			target.Initialize(parent,this);
		}

		/// <summary>
		/// Loads the cost sources of one material. Nothing is fetched while or after the material
		/// library loads all its cost sources at once, as those records come with that load.
		/// </summary>
		internal void LoadCollection(MaterialCostSourceCollection target)
		{
			MaterialCollection materials = target.ParentMaterialLibrary.materials;
			if(materials != null && (materials.CostSourcesLoaded || materials.CostSourcesLoading))
				return;
			EntityId parentId = target.Parent.Id;
			DataContainer<DataRecord<MaterialCostSourceData>> dataSet = DataManager.GetEntityDataSet<MaterialCostSource,MaterialCostSourceData>(parentId,DefaultDataFlags);
			foreach(DataRecord<MaterialCostSourceData> record in dataSet)
				LoadItem(record.ToDataRecord3(parentId));
		}

		/// <summary>
		/// Loads the cost sources of every material of the library in one call. The library is
		/// marked loaded only when the load succeeds, so a failed load is tried again.
		/// </summary>
		internal void LoadItems(MaterialCollection target)
		{
			target.CostSourcesLoading = true;
			try
			{
				DataContainer<DataRecord3<MaterialCostSourceData>> dataSet = DataManager.GetEntityRootDataSet<MaterialCostSource,MaterialCostSourceData>(target.Parent.Id,DefaultDataFlags);
				foreach(DataRecord3<MaterialCostSourceData> record in dataSet)
					LoadItem(record);
				target.CostSourcesLoaded = true;
			}
			finally
			{
				target.CostSourcesLoading = false;
			}
		}

		#endregion

		internal override IMaterialCostSource FindCore(EntityId id)
		{
			if(quoteManager != null)
			{
				Quote quote = quoteManager.FindCore(id);
				if(quote != null)
					return quote;
			}
			if(purchaseOrderManager != null)
			{
				PurchaseOrder purchaseOrder = purchaseOrderManager.FindCore(id);
				if(purchaseOrder != null)
					return purchaseOrder;
			}
			if(otherCostManager != null)
			{
				OtherCost otherCost = otherCostManager.FindCore(id);
				if(otherCost != null)
					return otherCost;
			}
			return null;
		}

		protected override IMaterialCostSource TryResolve(EntityId id)
		{
			// Falls back to a single server fetch when none of the typed managers can resolve the
			// id.
			return FindCore(id)??LoadItemOnDemand(id);
		}

		IMaterialCostSource LoadItemOnDemand(EntityId id)
		{
			DataRecord2<MaterialCostSourceData> info = PullItemInfo(id,DefaultDataFlags);
			return LoadItem(info.ToDataRecord3(id));
		}

		internal IMaterialCostSource LoadItem(DataRecord3<MaterialCostSourceData> content)
		{
			switch(content.Data.Type)
			{
			case MaterialCostSourceType.Quote:
				return Quote.LoadItem(content);
			case MaterialCostSourceType.PO:
				return PurchaseOrder.LoadItem(content);
			case MaterialCostSourceType.Other:
				return OtherCost.LoadItem(content);
			default:
				throw new ArgumentOutOfRangeException(nameof(content));
			}
		}

		/// <summary>
		/// Brings into memory every cost source in idSet that is not loaded yet and opens each one
		/// in the context. On return idSet holds only the ids fetched from the server.
		/// </summary>
		internal void EnsureLoaded(BOLoadContext context,ref SetBuffer<EntityId> idSet)
		{
			for(int i = idSet.Count - 1; i >= 0; i--)
			{
				if(FindCore(idSet.GetAt(i)) != null)
					idSet.RemoveAt(i);
			}

			if(idSet.Count == 0)
				return;
			// dataSet[i] belongs to idSet.GetAt(i).
			DataRecord2<MaterialCostSourceData>[] dataSet = DataManager.GetEntityMultiDataSet<MaterialCostSource,MaterialCostSourceData>(idSet,DefaultDataFlags);
			for(int i = 0;i < dataSet.Length;i++)
			{
				IMaterialCostSource costSource = LoadItem(dataSet[i].ToDataRecord3(idSet.GetAt(i)));
				context.Open(costSource);
			}
		}

		internal MaterialCostSourceData PullItemData(EntityId id,CoreDataFlags flags)
		{
			return DataManager.GetEntityData<MaterialCostSource,MaterialCostSourceData>(id,flags);
		}

		internal DataRecord2<MaterialCostSourceData> PullItemInfo(EntityId id,CoreDataFlags flags)
		{
			return DataManager.GetEntityInfo<MaterialCostSource,MaterialCostSourceData>(id,flags);
		}

		#region IEntityModificationService<MaterialCostSource,MaterialCostSourceData> Members

		/// <summary>
		/// A record is applied only by the manager of its type, and only if that manager exists.
		/// </summary>
		void IEntityModificationService<MaterialCostSource,MaterialCostSourceData>.CreateEntities(DataContainer<DataRecord<MaterialCostSourceData>> dataSet,DataContainer<EntityId> parentIdSet)
		{
			for(int index = 0;index < dataSet.Count;index++)
			{
				DataRecord<MaterialCostSourceData> info = dataSet[index];
				switch(info.Data.Type)
				{
				case MaterialCostSourceType.Quote:
					if(quoteManager != null)
						quoteManager.ApplyExternalCreate(info,parentIdSet[index]);
					break;
				case MaterialCostSourceType.PO:
					if(purchaseOrderManager != null)
						purchaseOrderManager.ApplyExternalCreate(info,parentIdSet[index]);
					break;
				case MaterialCostSourceType.Other:
					if(otherCostManager != null)
						otherCostManager.ApplyExternalCreate(info,parentIdSet[index]);
					break;
				}
			}
		}

		void IEntityModificationService<MaterialCostSource,MaterialCostSourceData>.UpdateEntities(DataContainer<DataRecord<MaterialCostSourceData>> dataSet)
		{
			for(int index = 0;index < dataSet.Count;index++)
			{
				DataRecord<MaterialCostSourceData> info = dataSet[index];
				switch(info.Data.Type)
				{
				case MaterialCostSourceType.Quote:
					if(quoteManager != null)
						quoteManager.ApplyExternalUpdate(info);
					break;
				case MaterialCostSourceType.PO:
					if(purchaseOrderManager != null)
						purchaseOrderManager.ApplyExternalUpdate(info);
					break;
				case MaterialCostSourceType.Other:
					if(otherCostManager != null)
						otherCostManager.ApplyExternalUpdate(info);
					break;
				}
			}
		}

		/// <summary>
		/// The record type is not known here, so each id is offered to the typed managers in turn
		/// until one reports that it handled it.
		/// </summary>
		void IEntityModificationService<MaterialCostSource,MaterialCostSourceData>.DeleteEntities(DataContainer<EntityId> idSet)
		{
			for(int index = 0;index < idSet.Count;index++)
			{
				EntityId id = idSet[index];
				if(quoteManager != null && quoteManager.ApplyExternalDelete(id))
					continue;
				if(purchaseOrderManager != null && purchaseOrderManager.ApplyExternalDelete(id))
					continue;
				if(otherCostManager != null)
					otherCostManager.ApplyExternalDelete(id);
			}
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal QuoteManager Quote
		{
			get { return ParentManager.GetSubManager(ref quoteManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PurchaseOrderManager PurchaseOrder
		{
			get { return ParentManager.GetSubManager(ref purchaseOrderManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal OtherCostManager OtherCost
		{
			get { return ParentManager.GetSubManager(ref otherCostManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialCostSourceNotesManager Notes
		{
			get { return GetSubManager(ref notesManager); }
		}
	}
}
