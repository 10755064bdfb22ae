/*
 * Managers here bind each kind of child entity (material libraries, materials, parts, assemblies,
 * assembly elements, cost sources, custom field definitions and values, products, resource
 * assignments) to a field on its parent entity, mostly by overriding the get/set collection hooks.
 * MaterialLibraryManager finds a library either as the library's common library or through the
 * product with the same id. MaterialManager has no storage of its own: it sends lookups, loads and
 * external changes to the part and assembly submanagers, choosing by MaterialType. ProductManager
 * loads products with one server command and keeps its response in a load context while the loader
 * runs. During that window MaterialManager's PullItemData and PullItemInfo can answer full-flag
 * requests from that context before falling back to DataManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;


namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// Material libraries of a Library live in its materialLibraries field. External changes
	/// support updates only; create and delete throw NotSupportedException.
	/// </summary>
	internal sealed class MaterialLibraryManager : BOManager<Library,MaterialLibraryCollection,MaterialLibrary>, IEntityModificationService<MaterialLibrary,MaterialLibraryData>, IDataService
	{
		/// <summary>
		/// Submanager fields start null and are passed by ref to GetSubManager from the Material
		/// and Vendor properties.
		/// </summary>
		MaterialManager materialManager;
		VendorManager vendorManager;

		MaterialLibraryManager() {}

		/// <summary>
		/// Casts the base parent manager, so this manager must sit under a LibraryEntityManager or
		/// the cast throws.
		/// </summary>
		internal new LibraryEntityManager ParentManager
		{
			get { return (LibraryEntityManager)base.ParentManager; }
		}

		internal new Library Parent
		{
			get { return ParentManager.Item; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProductManager ProductManager
		{
			get { return ParentManager.Product; }
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Registers with its own RegisterModificationService, unlike MaterialManager, which
			// registers on RootManager.
			RegisterModificationService<IEntityModificationService<MaterialLibrary,MaterialLibraryData>>(this);
		}

		internal override IEnumerable<MaterialLibrary> GetItems()
		{
			MaterialLibraryCollection collection = GetCollectionValue(Parent);
			// Yields an empty sequence rather than null when the collection field is unset or
			// ItemsCore returns null.
			return (collection == null ? null : collection.ItemsCore()) ?? Enumerable.Empty<MaterialLibrary>();
		}

		#region Collection Management

		protected override MaterialLibraryCollection GetCollectionValue(Library parent)
		{
			return parent.materialLibraries;
		}

		protected override void SetCollectionValue(Library parent,MaterialLibraryCollection value)
		{
			parent.materialLibraries = value;
		}

		protected override void InitializeCollection(MaterialLibraryCollection target,Library parent)
		{
			target.Initialize(this);
		}

		#endregion

		/// <summary>
		/// Reads only fields already in memory, with a null-conditional on materialLibraries. An id
		/// that is not the common library's is looked up as a product id, and the library is taken
		/// from that product, so a product and its material library share one id.
		/// </summary>
		internal override MaterialLibrary FindCore(EntityId id)
		{
			Library item = Parent;
			MaterialLibrary commonLibrary = item.materialLibraries?.commonLibrary;
			if(commonLibrary != null && id == commonLibrary.Id)
				return commonLibrary;
			Product product = ProductManager.FindCore(id);
			return (product == null ? null : product.materialLibrary);
		}

		/// <summary>
		/// Unlike FindCore, this goes through the MaterialLibraries and CommonLibrary properties
		/// and ProductManager.ResolveCore, and dereferences each result directly.
		/// </summary>
		protected override MaterialLibrary TryResolve(EntityId id)
		{
			MaterialLibrary commonLibrary = Parent.MaterialLibraries.CommonLibrary;
			if(id == commonLibrary.Id)
				return commonLibrary;
			return ProductManager.ResolveCore(id).MaterialLibrary;
		}

		#region IEntityModificationService<MaterialLibrary,MaterialLibraryData> Members

		void IEntityModificationService<MaterialLibrary,MaterialLibraryData>.CreateEntities(DataContainer<DataRecord<MaterialLibraryData>> dataSet,DataContainer<EntityId> parentIdSet)
		{
			throw new NotSupportedException();
		}

		void IEntityModificationService<MaterialLibrary,MaterialLibraryData>.UpdateEntities(DataContainer<DataRecord<MaterialLibraryData>> dataSet)
		{
			// Records whose library is not found are skipped. A record with a non-null
			// CopySourceId also gets RefreshChildContent, but only after its data is applied.
			foreach(DataRecord<MaterialLibraryData> current in dataSet)
			{
				MaterialLibrary library = FindCore(current.Id);
				if(library == null)
					continue;
				library.ApplyExternalUpdate(current.Data);
				if(current.Data.CopySourceId != null)
					RefreshChildContent(library);
			}
		}

		void IEntityModificationService<MaterialLibrary,MaterialLibraryData>.DeleteEntities(DataContainer<EntityId> idSet)
		{
			throw new NotSupportedException();
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialManager Material
		{
			get { return GetSubManager(ref materialManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VendorManager Vendor
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref vendorManager); }
		}
	}

	/// <summary>
	/// Materials of a MaterialLibrary are parts or assemblies, each kept by its own submanager.
	/// This manager exposes them together as IMaterial and sends each operation to the right
	/// submanager.
	/// </summary>
	internal sealed class MaterialManager : BOManager<MaterialLibrary,MaterialCollection,IMaterial>, IEntityModificationService<Material,MaterialData>, IDataService
	{
		PartManager partManager;
		AssemblyManager assemblyManager;
		MaterialCostSourceManager costSourceManager;

		MaterialManager() {}

		protected override void Initialize()
		{
			base.Initialize();
			// Registers on RootManager, so external Material changes come here whichever manager
			// started them.
			RootManager.RegisterModificationService<IEntityModificationService<Material,MaterialData>>(this);
		}

		internal new MaterialLibraryManager ParentManager
		{
			get { return (MaterialLibraryManager)base.ParentManager; }
		}

		internal override IEnumerable<IMaterial> GetItems()
		{
			// Uses the fields, not the Part/Assembly properties, so no submanager is created just
			// to list items. With only partManager set, the result is its items. With neither set,
			// Concat returns null, which becomes an empty sequence.
			IEnumerable<IMaterial> items = Concat(Concat(null,partManager),assemblyManager);
			return items ?? Enumerable.Empty<IMaterial>();
		}

		/// <summary>
		/// A null target means nothing has been gathered yet, so the first non-null source's items
		/// are used as they are rather than concatenated.
		/// </summary>
		static IEnumerable<IMaterial> Concat<T>(IEnumerable<IMaterial> target,BOManager<T> source) where T: class,IMaterial
		{
			if(source == null)
				return target;
			return (target == null ? source.GetItems() : target.Concat(source.GetItems()));
		}

		#region Collection Management

		protected override MaterialCollection GetCollectionValue(MaterialLibrary parent)
		{
			return parent.materials;
		}

		protected override void SetCollectionValue(MaterialLibrary parent,MaterialCollection value)
		{
			parent.materials = value;
		}

		protected override void InitializeCollection(MaterialCollection target,MaterialLibrary parent)
		{
			target.Initialize(parent,this);
		}

		/// <summary>
		/// Loads every material of the library in one request with the full flag set. LoadItem
		/// turns each record into a Part or Assembly keyed under the library id.
		/// </summary>
		internal void LoadCollection(MaterialCollection target)
		{
			EntityId parentId = target.Parent.Id;
			DataContainer<DataRecord<MaterialData>> dataSet = DataManager.GetEntityDataSet<Material,MaterialData>(parentId,CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.AccessTags|CoreDataFlags.Detail|CoreDataFlags.CustomFields);
			foreach(DataRecord<MaterialData> record in dataSet)
				LoadItem(record.ToDataRecord3(parentId));
		}

		#endregion

		/// <summary>
		/// Checks parts before assemblies, and only in submanagers that already exist. If neither
		/// exists, the result is null.
		/// </summary>
		internal override IMaterial FindCore(EntityId id)
		{
			if(partManager != null)
			{
				Part part = partManager.FindCore(id);
				if(part != null)
					return part;
			}
			if(assemblyManager != null)
			{
				Assembly assembly = assemblyManager.FindCore(id);
				if(assembly != null)
					return assembly;
			}
			return null;
		}

		protected override IMaterial TryResolve(EntityId id)
		{
			// Tries the part and assembly resolvers first, then fetches the item's data and loads
			// it if neither yields one.
			return TryResolveCore(id)??LoadItemOnDemand(id);
		}

		IMaterial TryResolveCore(EntityId id)
		{
			// The Part and Assembly properties create their submanagers on demand, so resolving
			// can instantiate them.
			Part part = Part.TryResolve(id,false);
			if(part != null)
				return part;
			Assembly assembly = Assembly.TryResolve(id,false);
			if(assembly != null)
				return assembly;
			return null;
		}

		IMaterial LoadItemOnDemand(EntityId id)
		{
			// Uses the full flag set so PullItemInfo can answer from a product load in progress.
			DataRecord2<MaterialData> info = PullItemInfo(id,CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.AccessTags|CoreDataFlags.Detail|CoreDataFlags.CustomFields);
			return LoadItem(info.ToDataRecord3(id));
		}

		internal IMaterial LoadItem(DataRecord3<MaterialData> content)
		{
			// Any type other than Part, not only Assembly, is loaded as an assembly.
			if(content.Data.Type == MaterialType.Part)
				return Part.LoadItem(content);
			else
				return Assembly.LoadItem(content);
		}

		/// <summary>
		/// Trims idSet in place, from the end backwards so RemoveAt does not shift entries not yet
		/// visited, down to ids that cannot be resolved yet. It then fetches those in one batch.
		/// When the method returns, the caller's idSet holds only the ids that were requested.
		/// </summary>
		internal void EnsureLoaded(BOLoadContext context,ref SetBuffer<EntityId> idSet)
		{
			//Проверяем, нужны ли еще какие-то данные с сервера
			for(int i = idSet.Count - 1; i >= 0; i--)
			{
				EntityId id = idSet.GetAt(i);
				if(TryResolveCore(id) != null)
					idSet.RemoveAt(i);
			}

			//Загружаем материалы
			if(idSet.Count == 0)
				return;
			DataRecord2<MaterialData>[] dataSet = DataManager.GetEntityMultiDataSet<Material,MaterialData>(idSet,CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.AccessTags|CoreDataFlags.Detail|CoreDataFlags.CustomFields);
			for(int i = 0;i < dataSet.Length; i++)
			{
				DataRecord2<MaterialData> record = dataSet[i];
				// Records are paired with ids by position. For idSet {A,B,C} with B already
				// resolvable, the request is for {A,C}, and dataSet[0] loads as A and dataSet[1]
				// as C. So the result must match the trimmed idSet in order and length.
				IMaterial material = LoadItem(record.ToDataRecord3(idSet.GetAt(i)));
				// Each newly loaded material is opened in the caller's load context.
				context.Open(material);
			}
		}

		protected override void UnloadContent(MaterialLibrary parent)
		{
			// The material collection gets ManageContent before the base unload runs.
			if(parent.materials != null)
				parent.materials.ManageContent();
			base.UnloadContent(parent);
		}

		internal MaterialData PullItemData(EntityId id,CoreDataFlags flags)
		{
			// The product-load cache is checked only for this exact flag combination. Any subset
			// or superset of these flags goes straight to DataManager.
			if(flags == (CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.AccessTags|CoreDataFlags.Detail|CoreDataFlags.CustomFields))
			{
				// Returns data only while ProductManager is loading its collection and the id is
				// in that response's main assembly set. Otherwise the record's Data is null.
				DataRecord2<MaterialData> cachedItem = ParentManager.ProductManager.GetMaterialItemInfo(id);
				if(cachedItem.Data != null)
					return cachedItem.Data;
			}
			return DataManager.GetEntityData<Material,MaterialData>(id,flags);
		}

		internal DataRecord2<MaterialData> PullItemInfo(EntityId id,CoreDataFlags flags)
		{
			// Same rule as PullItemData, but the whole record is returned rather than its Data.
			if(flags == (CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.AccessTags|CoreDataFlags.Detail|CoreDataFlags.CustomFields))
			{
				DataRecord2<MaterialData> cachedItem = ParentManager.ProductManager.GetMaterialItemInfo(id);
				if(cachedItem.Data != null)
					return cachedItem;
			}
			return DataManager.GetEntityInfo<Material,MaterialData>(id,flags);
		}

		#region IEntityModificationService<Material,MaterialData> Members

		void IEntityModificationService<Material,MaterialData>.CreateEntities(DataContainer<DataRecord<MaterialData>> dataSet,DataContainer<EntityId> parentIdSet)
		{
			// dataSet and parentIdSet are parallel: record i is created under parentIdSet[i].
			// Records of a type whose submanager does not exist yet, or of any other type, are
			// ignored.
			for(int index = 0;index < dataSet.Count;index++)
			{
				DataRecord<MaterialData> info = dataSet[index];
				switch(info.Data.Type)
				{
				case MaterialType.Part:
					if(partManager != null)
						partManager.ApplyExternalCreate(info,parentIdSet[index]);
					break;
				case MaterialType.Assembly:
					if(assemblyManager != null)
						assemblyManager.ApplyExternalCreate(info,parentIdSet[index]);
					break;
				}
			}
		}

		void IEntityModificationService<Material,MaterialData>.UpdateEntities(DataContainer<DataRecord<MaterialData>> dataSet)
		{
			// Updates go only to a submanager that already exists, so materials of a type never
			// loaded here are skipped.
			for(int index = 0;index < dataSet.Count;index++)
			{
				DataRecord<MaterialData> info = dataSet[index];
				switch(info.Data.Type)
				{
				case MaterialType.Part:
					if(partManager != null)
						partManager.ApplyExternalUpdate(info);
					break;
				case MaterialType.Assembly:
					if(assemblyManager != null)
						assemblyManager.ApplyExternalUpdate(info);
					break;
				}
			}
		}

		void IEntityModificationService<Material,MaterialData>.DeleteEntities(DataContainer<EntityId> idSet)
		{
			// Ids carry no type, so each is offered to the part manager first. If
			// ApplyExternalDelete returns false, or no part manager exists, it is offered to the
			// assembly manager.
			for(int index = 0;index < idSet.Count;index++)
			{
				EntityId id = idSet[index];
				if(partManager != null && partManager.ApplyExternalDelete(id))
					continue;
				if(assemblyManager != null)
					assemblyManager.ApplyExternalDelete(id);
			}
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PartManager Part
		{
			// Part and Assembly are created through the parent MaterialLibraryManager's
			// GetSubManager, while the fields that hold them live here. CostSource uses this
			// manager's own GetSubManager.
			get { return ParentManager.GetSubManager(ref partManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal AssemblyManager Assembly
		{
			get { return ParentManager.GetSubManager(ref assemblyManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialCostSourceManager CostSource
		{
			get { return GetSubManager(ref costSourceManager); }
		}
	}

	/// <summary>
	/// Parts of a material collection are stored in its parts field.
	/// </summary>
	internal sealed class PartManager : MaterialLibrary<PartLibrary,Part>.BMManager
	{
		PartManager() {}

		#region Collection Management

		protected override PartLibrary GetCollectionValue(MaterialCollection container)
		{
			return container.parts;
		}

		protected override void SetCollectionValue(MaterialCollection container,PartLibrary value)
		{
			container.parts = value;
		}

		#endregion
	}

	/// <summary>
	/// Assemblies are stored in the material collection's assemblies field. Their elements are
	/// reached through a lazily created element submanager.
	/// </summary>
	internal sealed class AssemblyManager : MaterialLibrary<AssemblyLibrary,Assembly>.BMManager
	{
		AssemblyElementManager elementManager;

		AssemblyManager() {}

		#region Collection Management

		protected override AssemblyLibrary GetCollectionValue(MaterialCollection container)
		{
			return container.assemblies;
		}

		protected override void SetCollectionValue(MaterialCollection container,AssemblyLibrary value)
		{
			container.assemblies = value;
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal AssemblyElementManager Element
		{
			get { return GetSubManager(ref elementManager); }
		}
	}

	/// <summary>
	/// Elements of an assembly are stored in its elements field.
	/// </summary>
	internal sealed class AssemblyElementManager : BusinessEntity<Assembly, AssemblyElementCollection, AssemblyElement, AssemblyElementData, AssemblyElementDataBuffer, BOEditContext<AssemblyElementDataBuffer>>.BMManager
	{
		AssemblyElementManager() {}

		#region Collection Management

		protected override AssemblyElementCollection GetCollectionValue(Assembly parent)
		{
			return parent.elements;
		}

		protected override void SetCollectionValue(Assembly parent,AssemblyElementCollection value)
		{
			parent.elements = value;
		}

		#endregion
	}

	/// <summary>
	/// Quotes are one kind of material cost source, stored in the cost source collection's quotes
	/// field.
	/// </summary>
	internal sealed class QuoteManager : Core.EntityModels.MaterialCostSource<QuoteCollection, Quote>.BMManager
	{
		QuoteManager() {}

		#region Collection Management

		protected override QuoteCollection GetCollectionValue(MaterialCostSourceCollection container)
		{
			return container.quotes;
		}

		protected override void SetCollectionValue(MaterialCostSourceCollection container,QuoteCollection value)
		{
			container.quotes = value;
		}

		#endregion
	}

	/// <summary>
	/// Purchase orders live in the cost source collection's purchaseOrders field.
	/// </summary>
	internal sealed class PurchaseOrderManager : Core.EntityModels.MaterialCostSource<PurchaseOrderCollection, PurchaseOrder>.BMManager
	{
		PurchaseOrderManager() {}

		#region Collection Management

		protected override PurchaseOrderCollection GetCollectionValue(MaterialCostSourceCollection container)
		{
			return container.purchaseOrders;
		}

		protected override void SetCollectionValue(MaterialCostSourceCollection container,PurchaseOrderCollection value)
		{
			container.purchaseOrders = value;
		}

		#endregion
	}

	/// <summary>
	/// Other costs live in the cost source collection's otherCosts field.
	/// </summary>
	internal sealed class OtherCostManager : Core.EntityModels.MaterialCostSource<OtherCostCollection, OtherCost>.BMManager
	{
		OtherCostManager() { }

		#region Collection Management

		protected override OtherCostCollection GetCollectionValue(MaterialCostSourceCollection container)
		{
			return container.otherCosts;
		}

		protected override void SetCollectionValue(MaterialCostSourceCollection container,OtherCostCollection value)
		{
			container.otherCosts = value;
		}

		#endregion
	}

	/// <summary>
	/// Custom field definitions for material cost sources hang off the Library. Each definition's
	/// standard values are handled by a lazily created submanager.
	/// </summary>
	internal sealed class MaterialCostSourceFieldDefinitionManager : Core.EntityModels.CustomFieldDefinition<MaterialCostSourceFieldDefinitionCollection, MaterialCostSourceFieldDefinition>.BMManager
	{
		MaterialCostSourceFieldStandardValueManager standardValueManager;

		MaterialCostSourceFieldDefinitionManager() {}

		#region Collection Management

		protected override MaterialCostSourceFieldDefinitionCollection GetCollectionValue(Library parent)
		{
			return parent.materialCostSourceFieldDefinitions;
		}

		protected override void SetCollectionValue(Library parent,MaterialCostSourceFieldDefinitionCollection value)
		{
			parent.materialCostSourceFieldDefinitions = value;
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialCostSourceFieldStandardValueManager StandardValue
		{
			get { return GetSubManager(ref standardValueManager); }
		}
	}

	/// <summary>
	/// Standard values of a cost source field definition are kept in the definition's valueList.
	/// </summary>
	internal sealed class MaterialCostSourceFieldStandardValueManager : Core.EntityModels.CustomFieldStandardValue<MaterialCostSourceFieldDefinition, MaterialCostSourceFieldStandardValueList, MaterialCostSourceFieldStandardValue>.BMManager
	{
		MaterialCostSourceFieldStandardValueManager() {}

		#region Collection Management

		protected override MaterialCostSourceFieldStandardValueList GetCollectionValue(MaterialCostSourceFieldDefinition parent)
		{
			return parent.valueList;
		}

		protected override void SetCollectionValue(MaterialCostSourceFieldDefinition parent,MaterialCostSourceFieldStandardValueList value)
		{
			parent.valueList = value;
		}

		#endregion
	}

	/// <summary>
	/// Custom field definitions for materials hang off the Library, with a lazily created
	/// submanager for standard values.
	/// </summary>
	internal sealed class MaterialFieldDefinitionManager : Core.EntityModels.CustomFieldDefinition<MaterialFieldDefinitionCollection, MaterialFieldDefinition>.BMManager
	{
		MaterialFieldStandardValueManager standardValueManager;

		MaterialFieldDefinitionManager() {}

		#region Collection Management

		protected override MaterialFieldDefinitionCollection GetCollectionValue(Library parent)
		{
			return parent.materialFieldDefinitions;
		}

		protected override void SetCollectionValue(Library parent,MaterialFieldDefinitionCollection value)
		{
			parent.materialFieldDefinitions = value;
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialFieldStandardValueManager StandardValue
		{
			get { return GetSubManager(ref standardValueManager); }
		}
	}

	/// <summary>
	/// Standard values of a material field definition are kept in its valueList.
	/// </summary>
	internal sealed class MaterialFieldStandardValueManager : Core.EntityModels.CustomFieldStandardValue<MaterialFieldDefinition, MaterialFieldStandardValueList, MaterialFieldStandardValue>.BMManager
	{
		MaterialFieldStandardValueManager() {}

		#region Collection Management

		protected override MaterialFieldStandardValueList GetCollectionValue(MaterialFieldDefinition parent)
		{
			return parent.valueList;
		}

		protected override void SetCollectionValue(MaterialFieldDefinition parent,MaterialFieldStandardValueList value)
		{
			parent.valueList = value;
		}

		#endregion
	}

	/// <summary>
	/// Products of a Library live in its products field. Loading them also brings in material
	/// library and main assembly data that other managers read while the load runs.
	/// </summary>
	internal sealed class ProductManager : UniqueNamedEntity<Library, ProductCollection, Product, ProductData, ProductDataBuffer, ProductEditContext>.BMManager
	{
		/// <summary>
		/// Non-null only while LoadCollection runs its loader. GetLibraryData and
		/// GetMaterialItemInfo return nothing from it at other times.
		/// </summary>
		LoadContext loadContext;

		ProductManager() {}

		internal new LibraryEntityManager ParentManager
		{
			get { return (LibraryEntityManager)base.ParentManager; }
		}

		#region Collection Management

		protected override ProductCollection GetCollectionValue(Library parent)
		{
			return parent.products;
		}

		protected override void SetCollectionValue(Library parent,ProductCollection value)
		{
			parent.products = value;
		}

		internal override void LoadCollection(ProductCollection target)
		{
			// One server command returns the product records together with library data, main
			// assembly ids and main assembly data.
			ServerCommand.GetProductDataSet references = new ServerCommand.GetProductDataSet() {ParentId = target.Parent.Id};
			DataManager.ExecuteServerCommand(references);

			// When PrepareLoader returns null, the method ends before any load context is set.
			BOLoader loader = PrepareLoader(target,ref references.DataSet);
			if(loader == null)
				return;

			try
			{
				// The context is set just before Execute so code called during loading can read
				// it. The finally block clears it even if loading throws, so later calls fall back
				// to normal data access.
				loadContext = new LoadContext();
				loadContext.Data = references;
				// Maps each library EntityId to its position in LibraryDataSet for GetLibraryData.
				loadContext.LibraryDataIndex = references.LibraryDataSet.CreateIndex(IdProvider.GetExtractor<EntityId,DataRecord<MaterialLibraryData>>());
				loader.Execute();
			}
			finally
			{
				loadContext = null;
			}
		}

		#endregion

		/// <summary>
		/// Returns null outside a product load or when the id is not in the index.
		/// </summary>
		internal MaterialLibraryData GetLibraryData(EntityId id)
		{
			if(loadContext != null)
			{
				int index;
				if(loadContext.LibraryDataIndex.TryGetItem(id,out index))
					return loadContext.Data.LibraryDataSet[index].Data;
			}
			return null;
		}

		internal DataRecord2<MaterialData> GetMaterialItemInfo(EntityId id)
		{
			if(loadContext != null)
			{
				// MainAssemblyIdSet and MainAssemblyDataSet are read as parallel lists, and the
				// id's position in one picks the record in the other.
				int index = loadContext.Data.MainAssemblyIdSet.IndexOf(id);
				if(index >= 0)
					return loadContext.Data.MainAssemblyDataSet[index];
			}
			// The default record has null Data, which is what MaterialManager tests before falling
			// back to DataManager.
			return default(DataRecord2<MaterialData>);
		}

		/// <summary>
		/// Holds the server response and its library index for one LoadCollection call.
		/// </summary>
		sealed class LoadContext
		{
			public ServerCommand.GetProductDataSet Data;
			public KeyedSetBuffer<EntityId,int> LibraryDataIndex;
		}
	}

	/// <summary>
	/// Resource assignments of a Task are stored in its resources field.
	/// </summary>
	internal sealed class ResourceAssignmentManager : VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceAssignment<Task, ResourceAssignmentCollection, ResourceAssignment, ResourceAssignmentData, ResourceAssignmentDataBuffer>.BMManager
	{
		ResourceAssignmentManager() {}

		#region Collection Management

		protected override ResourceAssignmentCollection GetCollectionValue(Task parent)
		{
			return parent.resources;
		}

		protected override void SetCollectionValue(Task parent,ResourceAssignmentCollection value)
		{
			parent.resources = value;
		}

		#endregion
	}

	/// <summary>
	/// Resource field definitions of a Proposal live in its resourceFieldDefinitions field, with a
	/// lazily created standard value submanager.
	/// </summary>
	internal sealed class PrpResourceFieldDefinitionManager : ResourceFieldDefinition<Proposal, PrpResourceFieldDefinitionCollection, PrpResourceFieldDefinition>.BMManager
	{
		PrpResourceFieldStandardValueManager valueManager;

		PrpResourceFieldDefinitionManager() { }

		#region Collection Management

		protected override PrpResourceFieldDefinitionCollection GetCollectionValue(Proposal parent)
		{
			return parent.resourceFieldDefinitions;
		}

		protected override void SetCollectionValue(Proposal parent,PrpResourceFieldDefinitionCollection value)
		{
			parent.resourceFieldDefinitions = value;
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PrpResourceFieldStandardValueManager Value
		{
			get { return GetSubManager(ref valueManager); }
		}
	}

	/// <summary>
	/// Standard values of a proposal resource field definition are kept in its valueList.
	/// </summary>
	internal sealed class PrpResourceFieldStandardValueManager : ResourceFieldStandardValue<PrpResourceFieldDefinition, PrpResourceFieldStandardValueList, PrpResourceFieldStandardValue>.BMManager
	{
		PrpResourceFieldStandardValueManager() {}

		#region Collection Management

		protected override PrpResourceFieldStandardValueList GetCollectionValue(PrpResourceFieldDefinition parent)
		{
			return parent.valueList;
		}

		protected override void SetCollectionValue(PrpResourceFieldDefinition parent,PrpResourceFieldStandardValueList value)
		{
			parent.valueList = value;
		}

		#endregion
	}
}
