/*
 * Declares the outer generic entity type and its manager, which keeps one primary-key index over
 * every loaded item of the entity type across all collections it serves. To resolve an id, the
 * manager checks the index, then the chain of items still being initialized, then the active
 * loaders, and last the data manager, loading on demand. A collection load pulls a data set, drops
 * records that are already indexed when the model allows partial content, and runs a BOLoader,
 * which is tracked through Activate/Deactivate while it runs. The manager registers itself with
 * the root manager as a modification service. External creates, updates, deletes and reorders then
 * reach it, and it applies them only to items and collections that are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels {
	public abstract partial class BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
		where TParent : class, ICoreObject, IIdProvider
		where TCollection : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
		where TObject : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
		where TData : CoreEntityData
		where TDataBuffer : BODataBuffer
		where TEditContext : BOEditContext<TDataBuffer> {
		internal static ModelDescriptor Model {
			get {
				return EntityDescriptor<TObject>.Descriptor.EntityModel;
			}
		}

		internal BusinessEntity() {
		}

		/// <summary>
		/// Gives the parent entity's id only when the descriptor says the entity has a real parent
		/// id; otherwise it gives a null optional. PullCollectionContent uses the result to choose
		/// which data set to fetch.
		/// </summary>
		protected static Optional<EntityId> GetParentEntityId(TCollection target) {
			if (EntityDescriptor<TObject>.Descriptor.HasActualParentId)
				return (Optional<EntityId>)target.ParentEntity.Id;
			return (Optional<EntityId>)Null.Value;
		}

		internal abstract class BMManager : Managers.BOManager<TParent, TCollection, TObject>,
				IEntityModificationService<TObject, TData>,
				IEntityOrderUpdateService<TObject>,
				Managers.IBOLoadManager<TObject>, Managers.IBOLoadTarget<TObject, DataRecord3<TData>> {
			/// <summary>
			/// These capability flags are computed once for each closed generic type from
			/// IDataProviderServices via Is&lt;T&gt;. Pulling info also counts as supported when
			/// both the parent id and the data can be pulled separately.
			/// </summary>
			private static readonly bool SupportsPullDataSet = typeof(IDataProviderServices).Is<IEntitySetDataProvider<TObject, TData>>();
			private static readonly bool SupportsPullMultiDataSet = typeof(IDataProviderServices).Is<IEntityMultiSetDataProvider<TObject, TData>>();
			private static readonly bool SupportsPullData = typeof(IDataProviderServices).Is<IEntityDataProvider<TObject, TData>>();
			private static readonly bool SupportsPullParentId = typeof(IDataProviderServices).Is<IEntityParentInfoProvider<TObject>>();
			private static readonly bool SupportsPullInfo = (typeof(IDataProviderServices).Is<IEntityInfoProvider<TObject, TData>>() || (SupportsPullParentId && SupportsPullData));

			internal static new ModelDescriptor Model {
				get {
					return EntityDescriptor<TObject>.Descriptor.EntityModel;
				}
			}

			/// <summary>
			/// Holds every loaded item of this entity type, in all collections. It is fed by
			/// AddItem/RemoveItem from the collections and read by FindCore and GetItems.
			/// </summary>
			protected BOPrimaryKeyIndex<TObject> primaryKeyIndex = new BOPrimaryKeyIndex<TObject>();

			/// <summary>
			/// Loaders currently running. A non-empty set means IsLoading is true, and TryResolve
			/// asks each of them for ids it has not found yet.
			/// </summary>
			private SetBuffer<Managers.BOLoader<TObject>> loadManagers = new SetBuffer<Managers.BOLoader<TObject>>();
			/// <summary>
			/// Head of a linked stack of items that are being initialized, chained through each
			/// item's GetNext/SetNext link.
			/// </summary>
			private TObject loadingItem;

			protected override void Initialize() {
				base.Initialize();
				RegisterModificationServices();
			}

			internal virtual bool IsHierarchicalEntityManager {
				get {
					return false;
				}
			}

			/// <summary>
			/// The base versions of these three hooks throw NotSupportedException, so
			/// GetSubCollection, ResolveSubCollection and the hierarchical path of LoadItem need a
			/// manager that overrides them.
			/// </summary>
			protected virtual EntityId? GetParentItemId(TData data) {
				throw new NotSupportedException();
			}

			protected virtual TCollection GetSubCollectionValue(TObject item) {
				throw new NotSupportedException();
			}

			protected virtual void SetSubCollectionValue(TObject item, TCollection value) {
				throw new NotSupportedException();
			}

			internal TCollection GetSubCollection(TObject item) {
				return (item != null) ? GetSubCollectionValue(item) : null;
			}

			/// <summary>
			/// Creates an item's sub-collection lazily. It is stored on the item before Initialize
			/// runs, so GetSubCollection already sees it during initialization. On failure the
			/// stored value is reset to null and the exception rethrown. When the item cannot load
			/// content, null may be returned.
			/// </summary>
			internal TCollection ResolveSubCollection(TObject item) {
				using (var scope = OpenSynchronizationScope()) {
					item.EnsureIsAccessible();
					var subEntities = GetSubCollectionValue(item);
					if (subEntities == null && item.CanLoadContent()) {
						subEntities = DefaultFactory<TCollection>.CreateInstance();
						SetSubCollectionValue(item, subEntities);
						try {
							subEntities.Initialize(item, this);
						} catch {
							SetSubCollectionValue(item, null);
							throw;
						}
					}
					return subEntities;
				}
			}

			internal override void DeleteChildContent(TObject item, IUndoContext undoContext) {
				base.DeleteChildContent(item, undoContext);
				if (IsHierarchicalEntityManager) {
					var subCollection = GetSubCollection(item);
					if (subCollection != null) {
						subCollection.DeleteContent(undoContext);
					}
				}
			}

			/// <summary>
			/// For hierarchical managers, the item's sub-collection is disposed and then detached,
			/// so a later ResolveSubCollection builds a new one.
			/// </summary>
			internal override void DisposeChildContent(TObject item) {
				base.DisposeChildContent(item);
				if (IsHierarchicalEntityManager) {
					var subCollection = GetSubCollection(item);
					if (subCollection != null) {
						subCollection.Dispose();
						SetSubCollectionValue(item, null);
					}
				}
			}

			protected sealed override void InitializeCollection(TCollection target, TParent parent) {
				target.Initialize(parent, this);
			}

			internal sealed override IEnumerable<TObject> GetItems() {
				return primaryKeyIndex;
			}

			internal sealed override TObject FindCore(EntityId id) {
				return primaryKeyIndex.Find(id);
			}

			internal virtual void AddItem(TObject item) {
				primaryKeyIndex.Add(item);
			}

			internal virtual void RemoveItem(TObject item) {
				primaryKeyIndex.Remove(item);
			}

			internal void ClearItems(DequeBuffer<TObject> items, bool disposing) {
				// When this manager serves one collection and is not hierarchical, the whole index
				// is cleared (Clear) or released (TrimToZero on dispose). Otherwise each item is
				// removed on its own, which keeps the entries of other collections, and the index
				// is trimmed on dispose.
				if (IsSingleCollectionManager && !IsHierarchicalEntityManager) {
					if (!disposing) {
						ClearIndexes();
					} else {
						ResetIndexes();
					}
				} else {
					foreach (var item in items) {
						RemoveItem(item);
					}
					if (disposing) {
						TrimIndexes();
					}
				}
			}

			internal virtual void UpdateIndexes(TObject item) { }

			protected virtual void ClearIndexes() {
				primaryKeyIndex.Clear();
			}

			protected virtual void ResetIndexes() {
				primaryKeyIndex.TrimToZero();
			}

			protected virtual void TrimIndexes() {
				primaryKeyIndex.TrimExcess();
			}

			protected sealed override TObject TryResolve(EntityId id) {
				return TryResolve(id, true);
			}

			/// <summary>
			/// Example: an id that is not indexed, not being loaded and not held by any loader
			/// gives null when loadOnDemand is false. Otherwise, a partial-content model loads just
			/// that item, an auto-loadable model loads the whole parent collection, and any other
			/// model gives null.
			/// </summary>
			internal TObject TryResolve(EntityId id, bool loadOnDemand) {
				TObject item;
				// find the item in this collection
				if ((item = FindCore(id)) != null)
					return item;
				// find the item in parent(s) being loaded
				if ((item = FindLoading(id)) != null)
					return item;
				// find the item among the container(s)
				foreach (var loadManager in loadManagers)
					if ((item = loadManager.TryLoad(id)) != null)
						return item;
				if (!loadOnDemand)
					return null;
				if (Model.CollectionSupportsPartialContent) {
					return LoadItemOnDemand(id);
				} else if (Model.CollectionIsAutoLoadable) {
					return TryResolveMissing(id);
				}
				return null;
			}

			/// <summary>
			/// A single-collection manager pulls only the item data. Other managers pull the full
			/// info, including the parent id, so LoadItem(DataRecord3) can place the item under the
			/// right parent.
			/// </summary>
			private TObject LoadItemOnDemand(EntityId id) {
				// load the item data
				return IsSingleCollectionManager ? LoadItem(PullItemContent(id)) : LoadItem(PullItemFullContent(id));
			}

			private TObject TryResolveMissing(EntityId id) {
				// The parent id is pulled only when the manager serves more than one collection.
				// If the parent's collection already exists, null is returned without loading
				// anything. Otherwise the parent is resolved if needed, its collection is loaded,
				// and the index is checked again.
				Optional<EntityId> parentId = IsSingleCollectionManager ? (Optional<EntityId>)Null.Value : (Optional<EntityId>)PullItemParentId(id);
				var parent = GetParent(parentId);
				// the parent collection must be loaded first
				if (GetCollection(parent) != null)
					return null;
				if (parent == null) {
					// resolve the parent entity so that we can load its collection
					parent = ResolveParent(parentId);
				}
				ResolveCollection(parent);
				return FindCore(id);
			}

			internal TObject Resolve(TCollection sender, EntityId id) {
				// Searches everywhere except on-demand loading. For partial-content models it then
				// loads the record straight into sender. It throws KeyNotFoundException when the
				// item is still missing, and InvalidOperationException when the item belongs to
				// another collection.
				using (var scope = OpenSynchronizationScope()) {
					// find the item in any collection
					var item = TryResolve(id, false);
					if (item == null && Model.CollectionSupportsPartialContent) {
						item = LoadItem(sender, PullItemContent(id));
					}
					// verify the item and return
					if (item == null)
						throw new KeyNotFoundException();
					if (item.ParentCollection != sender)
						throw new InvalidOperationException();
					return item;
				}
			}

			internal bool IsLoading() {
				return loadManagers.Count > 0;
			}

			protected virtual Managers.BOLoader PrepareLoader(TCollection target, ref DataContainer<DataRecord<TData>> dataSet) {
				return PrepareLoader<DataRecord<TData>>(target, ref dataSet);
			}

			protected Managers.BOLoader PrepareLoader<TDataRecord>(Managers.IBOLoadTarget<TObject, TDataRecord> target,
					ref DataContainer<TDataRecord> dataSet) where TDataRecord : struct, IDataRecord<TData>, IIdProvider, IDataUnit {
				// Returns null for an empty set, and also when every record is already indexed, so
				// callers skip Execute.
				if (dataSet.Count == 0)
					return null;
				// The set is compacted in place, keeping order. Example: ids [A,B,C] with B
				// already indexed: A stays at slot 0, C moves to slot 1, n=2, and one record is
				// removed from the back.
				if (Model.CollectionSupportsPartialContent) {
					// remove any items that are already loaded
					int n = 0;
					for (int i = 0; i < dataSet.Count; i++) {
						TDataRecord item = dataSet[i];
						if (primaryKeyIndex.Find(item.Id) == null) {
							if (n != i)
								dataSet.Items[n] = item;
							n++;
						}
					}
					if (n == 0)
						return null;
					if (n < dataSet.Count)
						dataSet.Items.RemoveRangeFromBack(dataSet.Count - n);
				}
				// allow the manager to further process the loader
				PrepareLoaderDataSet(ref dataSet);
				return new Managers.BOLoader<TObject, TDataRecord>(this, target, dataSet);
			}

			protected virtual void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet) where TDataRecord : struct, IDataRecord<TData>, IIdProvider, IDataUnit { }

			#region IBOLoadManager Members

			/// <summary>
			/// Called by a loader as it starts and stops, which keeps loadManagers and IsLoading up
			/// to date.
			/// </summary>
			void Managers.IBOLoadManager<TObject>.Activate(Managers.BOLoader<TObject> loader) {
				loadManagers.Add(loader);
			}

			void Managers.IBOLoadManager<TObject>.Deactivate(Managers.BOLoader<TObject> loader) {
				loadManagers.Remove(loader);
			}

			#endregion IBOLoadManager Members

			/// <summary>
			/// Writes timestamped begin and end trace lines with the elapsed time, then pulls the
			/// collection's data set by the parent entity id. When nothing needs loading, no loader
			/// is run.
			/// </summary>
			internal virtual void LoadCollection(TCollection target) {
				var utcTime1 = DateTime.UtcNow;
				System.Diagnostics.Trace.WriteLine("["+utcTime1.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fffffff")+"] ["+typeof(TCollection).Name+" Load] [B]");
				var dataSet = PullCollectionContent(target);
				var loader = PrepareLoader(target, ref dataSet);
				if (loader != null)
					loader.Execute();
				var utcTime2 = DateTime.UtcNow;
				System.Diagnostics.Trace.WriteLine(String.Format("[{0}] [{1} Load] [E] [{2}]", utcTime2.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fffffff"), typeof(TCollection).Name, utcTime2-utcTime1));
			}

			/// <summary>
			/// For hierarchical managers, a record with a parent item id is loaded into that parent
			/// item's sub-collection rather than into target. Resolving the parent item may load it
			/// first. Records without a parent id go into target.
			/// </summary>
			internal TObject LoadItem(TCollection target, DataRecord<TData> content) {
				// load into the parent's collection if the entity is a master detail relationship member
				TCollection collection = target;
				if (IsHierarchicalEntityManager) {
					var parentId = GetParentItemId(content.Data);
					if (parentId != null) {
						var parentItem = this.Resolve(parentId.Value);
						collection = ResolveSubCollection(parentItem);
					}
				}
				return collection.LoadItem(content);
			}

			#region Loading Stack

			/// <summary>
			/// Copies the loading chain into an array, with the most recently begun item first.
			/// </summary>
			private TObject[] LoadingStack {
				get {
					var stack = new DequeBuffer<TObject>();
					var item = loadingItem;
					while (item != null) {
						stack.Add(item);
						item = item.GetNext();
					}
					return stack.ToArray();
				}
			}

			private TObject FindLoading(EntityId id) {
				var item = loadingItem;
				while (item != null) {
					if (item.Id == id)
						return item;
					item = item.GetNext();
				}
				return null;
			}

			/// <summary>
			/// Push and pop must nest: EndLoad sets the head to the given item's successor, so it
			/// must be called for the current head. BMObject.OnInitialize does this in a finally
			/// block.
			/// </summary>
			internal void BeginLoad(TObject item) {
				item.SetNext(loadingItem);
				loadingItem = item;
			}

			internal void EndLoad(TObject item) {
				loadingItem = item.GetNext();
				item.SetNext(null);
			}

			#endregion Loading Stack

			/// <summary>
			/// Used when the parent manager has a single item: that parent's collection is resolved
			/// and the record is loaded into it.
			/// </summary>
			private TObject LoadItem(DataRecord<TData> content) {
				TParent parent = ParentManager.ResolveItem();
				var collection = ResolveCollection(parent);
				return LoadItem(collection, content);
			}

			internal Managers.BOLoader PrepareLoader(ref DataContainer<DataRecord<TData>> dataSet) {
				TParent parent = ParentManager.ResolveItem();
				var collection = ResolveCollection(parent);
				return PrepareLoader(collection, ref dataSet);
			}

			/// <summary>
			/// Ids that already resolve without on-demand loading are removed, walking backward so
			/// RemoveAt does not skip entries. The rest are fetched in one call, and dataSets[i] is
			/// paired with idSet[i]. Example: ids [1,2,3] with 2 loaded becomes [1,3]; dataSets[0]
			/// loads 1 and dataSets[1] loads 3. Each loaded item is opened in the context.
			/// </summary>
			internal void EnsureLoaded(Managers.BOLoadContext context, ref SetBuffer<EntityId> idSet) {
				// remove already loaded ids
				for (int i = (idSet.Count - 1); i >= 0; i--) {
					if (TryResolve(idSet.GetAt(i), false) != null) {
						idSet.RemoveAt(i);
					}
				}
				if (idSet.Count == 0)
					return; // all entities are loaded
				var dataSets = DataManager.GetEntityMultiDataSet<TObject, TData>(idSet, Model.DefaultDataFlags);
				for (int i = 0; i < dataSets.Length; i++) {
					var ds = dataSets[i];
					var id = idSet.GetAt(i);
					var item =
						IsSingleCollectionManager ?
						LoadItem(ds.ToDataRecord(id)) :
						LoadItem(ds.ToDataRecord3(id));
					context.Open(item);
				}
			}

			/// <summary>
			/// The parent is resolved from the record's own parent id. The collection is resolved
			/// before the lookup, so an item that the collection load brings in is returned as it
			/// is and not loaded twice.
			/// </summary>
			internal TObject LoadItem(DataRecord3<TData> content) {
				TParent parent = ResolveParent(content.ParentId);
				var collection = ResolveCollection(parent);
				var item = Find(content.Id);
				if (item == null) {
					item = LoadItem(collection, content.ToDataRecord());
				}
				return item;
			}

			#region IBOLoadTarget Members

			TObject Managers.IBOLoadTarget<TObject, DataRecord3<TData>>.LoadItem(DataRecord3<TData> content) {
				return LoadItem(content);
			}

			internal Managers.BOLoader PrepareLoader(ref DataContainer<DataRecord3<TData>> dataSet) {
				return PrepareLoader(this, ref dataSet);
			}

			protected DataContainer<DataRecord<TData>> PullCollectionContent(TCollection target) {
				return DataManager.GetEntityDataSet<TObject, TData>(GetParentEntityId(target), Model.DefaultDataFlags);
			}

			#endregion IBOLoadTarget Members

			private DataRecord<TData> PullItemContent(EntityId id) {
				return DataRecord.ToDataRecord(PullItemData(id, Model.DefaultDataFlags), id);
			}

			private DataRecord3<TData> PullItemFullContent(EntityId id) {
				return PullItemInfo(id, Model.DefaultDataFlags).ToDataRecord3(id);
			}

			internal virtual EntityId PullItemParentId(EntityId id) {
				return DataManager.GetEntityParentId<TObject>(id);
			}

			internal virtual TData PullItemData(EntityId id, CoreDataFlags flags) {
				return DataManager.GetEntityData<TObject, TData>(id, flags);
			}

			internal virtual DataRecord2<TData> PullItemInfo(EntityId id, CoreDataFlags flags) {
				return DataManager.GetEntityInfo<TObject, TData>(id, flags);
			}

			/// <summary>
			/// These two flags decide which services RegisterModificationServices announces during
			/// Initialize. By default the manager is a modification service but not an order update
			/// service.
			/// </summary>
			internal virtual bool IsModificationService {
				get {
					return true;
				}
			}

			internal virtual bool IsOrderUpdateService {
				get {
					return false;
				}
			}

			private void RegisterModificationServices() {
				if (IsModificationService) {
					RootManager.RegisterModificationService<IEntityModificationService<TObject, TData>>(this);
				}
				if (IsOrderUpdateService) {
					RootManager.RegisterModificationService<IEntityOrderUpdateService<TObject>>(this);
				}
			}

			/// <summary>
			/// Records are handled in runs that share a parent id; the parent and collection are
			/// worked out again only at the first record and whenever the parent id changes.
			/// Non-auto-loadable collections are resolved (loaded if needed). For auto-loadable
			/// ones, records whose collection is not loaded are skipped, and without parent ids the
			/// whole set is dropped. Example: parent ids [P,P,Q] with only P loaded: the first two
			/// are applied and the third is skipped.
			/// </summary>
			void IEntityModificationService<TObject, TData>.CreateEntities(DataContainer<DataRecord<TData>> dataSet, DataContainer<EntityId> parentIdSet) {
				// determine if the set contains PARENT_ID and REF_ID
				TParent parent = default(TParent);
				TCollection collection = default(TCollection);
				bool isExternal = false;
				bool supportsParentId = (parentIdSet.Count > 0);
				for (int i = 0; i < dataSet.Count; i++) {
					if (i == 0 || (supportsParentId && parentIdSet[i] != parentIdSet[i - 1])) {
						parent = supportsParentId ? GetParent(parentIdSet[i]) : ParentManager.GetItem();
						if (!Model.CollectionIsAutoLoadable) {
							collection = ResolveCollection(parent);
						}
						else {
							collection = GetCollection(parent);
							isExternal = (collection == null) || (!collection.IsLoaded());
							if (isExternal && !supportsParentId) {
								return; // ignore the entire set
							}
						}
					}
					if (!isExternal) {
						ApplyExternalCreate(collection, dataSet[i]);
					}
				}
			}

			internal void ApplyExternalCreate(DataRecord<TData> dr, Optional<EntityId> parentId) {
				TParent parent = GetParent(parentId);
				TCollection collection;
				if (!Model.CollectionIsAutoLoadable) {
					collection = ResolveCollection(parent);
				}
				else {
					collection = GetCollection(parent);
					if ((collection == null) || (!collection.IsLoaded()))
						return;
				}
				ApplyExternalCreate(collection, dr);
			}

			/// <summary>
			/// Skips records whose id is already loaded. While loading, the record's data flags are
			/// narrowed to the model defaults, then restored in finally, because the data object
			/// belongs to the caller.
			/// </summary>
			private void ApplyExternalCreate(TCollection target, DataRecord<TData> dr) {
				if (Find(dr.Id) != null)
					return; // nothing to do - the entity already exists
				var originalDataFlags = dr.Data.DataFlags;
				dr.Data.DataFlags &= Model.DefaultDataFlags;
				try {
					LoadItem(target, dr);
				} finally {
					dr.Data.DataFlags = originalDataFlags;
				}
			}

			void IEntityModificationService<TObject, TData>.UpdateEntities(DataContainer<DataRecord<TData>> dataSet) {
				for (int i = 0; i < dataSet.Count; i++) {
					ApplyExternalUpdate(dataSet[i]);
				}
			}

			/// <summary>
			/// Only loaded items are updated. A non-null CopySourceId also refreshes the item's
			/// child content.
			/// </summary>
			internal void ApplyExternalUpdate(DataRecord<TData> dr) {
				var item = Find(dr.Id);
				if (item == null)
					return; // nothing to do - the entity is not loaded
				item.ApplyExternalUpdate(dr.Data);
				if (dr.Data.CopySourceId != null) {
					RefreshChildContent(item);
				}
			}

			void IEntityModificationService<TObject, TData>.DeleteEntities(DataContainer<EntityId> idSet) {
				for (int i = 0; i < idSet.Count; i++) {
					ApplyExternalDelete(idSet[i]);
				}
			}

			/// <summary>
			/// Returns true only when a loaded item was found and told about the delete.
			/// </summary>
			internal bool ApplyExternalDelete(EntityId id) {
				var item = Find(id);
				if (item == null)
					return false; // nothing to do - the entity is not loaded
				item.ApplyExternalDelete();
				return true;
			}

			/// <summary>
			/// idSet must not be empty, because its first id decides the target collection, and
			/// nothing happens when that item is not loaded. The rest are looked up by id in the
			/// given order, and the array is handed to that collection's ReorderItems.
			/// </summary>
			void IEntityOrderUpdateService<TObject>.Execute(DataContainer<EntityId> idSet) {
				// load the item designated as first
				var firstItem = Find(idSet[0]);
				// ignore order updates until the parent entity is loaded
				if (firstItem == null)
					return;
				var items = new TObject[idSet.Count];
				items[0] = firstItem;
				// load the rest of the items
				var collection = firstItem.ParentCollection;
				for (int i = 1; i < idSet.Count; i++) {
					items[i] = Find(idSet[i]);
				}
				collection.ReorderItems(items);
			}
		}
	}
}
