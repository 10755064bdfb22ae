/*
 * Defines the per-parent collection of business objects, which hands item indexing, lookup and
 * loading to a shared manager. InitializeCore stores the parent object and the manager, creates
 * empty item storage, then runs OnPreInitialize and BeginInitialize/OnInitialize/EndInitialize.
 * OnInitialize either loads at once or leaves loading to OnOpen. Every add, remove, clear and
 * dispose of item storage is passed to the manager first, which keeps the manager's primary-key
 * index in step with this collection's items. Deletes and reorders run inside one transaction that
 * first takes write or edit locks, and Unload disposes the items that allow it and clears the
 * Loaded flag.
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
	partial class BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> {
		public abstract class BMCollection : BusinessObjectCollection<TObject>,
				IParentProvider<TParent>, IBusinessEntityCollection<TObject>,
				Managers.IBOLoadTarget<TObject, DataRecord<TData>> {
			/// <summary>
			/// Shared by all collections of this entity type and read from TObject's entity
			/// descriptor. Its flags decide auto-loading, partial content and whether the
			/// collection can be locked.
			/// </summary>
			internal static ModelDescriptor Model {
				get {
					return EntityDescriptor<TObject>.Descriptor.EntityModel;
				}
			}

			/// <summary>
			/// Owning object: the parent entity's component for a top-level collection, or the
			/// owning item itself for a sub-collection (see the two Initialize overloads).
			/// </summary>
			private CoreObject parent;
			private BMManager manager;

			internal BMManager Manager {
				get {
					return manager;
				}
			}

			internal BMCollection() {
			}

			internal void Initialize(TParent parent, BMManager manager) {
				InitializeCore(((ICoreObject)parent).Component, manager);
			}

			internal void Initialize(TObject parent, BMManager manager) {
				InitializeCore(parent, manager);
			}

			/// <summary>
			/// Item storage is created empty before any hook runs. If OnInitialize throws,
			/// AbortInitialize runs and the exception is rethrown, so EndInitialize is never
			/// reached on a half-built collection.
			/// </summary>
			private void InitializeCore(CoreObject parent, BMManager manager) {
				this.parent = parent;
				this.manager = manager;
				CoreInitializeItemStorage(0);
				OnPreInitialize();
				BeginInitialize();
				try {
					OnInitialize();
				} catch {
					AbortInitialize();
					throw;
				}
				EndInitialize();
			}

			/// <summary>
			/// Example: a persistent collection whose model supports partial content stays unloaded
			/// here and is filled later by OnOpen or by the manager loading single items. Any other
			/// collection is loaded immediately.
			/// </summary>
			protected virtual void OnInitialize() {
				if (!SupportsPartialContent() || !IsPersistent()) {
					Load();
				}
			}

			/// <summary>
			/// Loading waits until the first open, and a collection that is already loaded is not
			/// reloaded.
			/// </summary>
			protected sealed override void OnOpen() {
				if (IsLoaded())
					return;
				Load();
			}

			public TParent Parent {
				get {
					return ParentEntity;
				}
			}

			/// <summary>
			/// Not cached: it is computed on each call through FirstNodeOfType, starting from the
			/// stored parent object, which may be a component or an owning item.
			/// </summary>
			internal TParent ParentEntity {
				get {
					return parent.FirstNodeOfType<TParent>();
				}
			}

			protected sealed override CoreObject GetParentObject() {
				return parent;
			}

			public sealed override bool IsParentContent() {
				return false;
			}

			internal override StateFlags GetStateFlags(StateFlags flags) {
				var value = base.GetStateFlags(flags);
				// for collections with on demand loading, do not include the Loading flag to protect it from
				// entering 'content change' mode - the 'Load' method will set the Loaded flag eventually...
				if (((flags & StateFlags.Loading) != 0) && (!Model.CollectionIsAutoLoadable) && (manager.IsLoading())) {
					value |= StateFlags.Loading;
				}
				return value;
			}

			internal sealed override void EnsureCanModify() {
				EnsureCanModify(SupportsPartialContentModifications());
			}

			internal sealed override void EnsureCanDeleteItem() {
				EnsureCanModify(SupportsPartialContentDeletions());
			}

			/// <summary>
			/// Additions and edits need a fully loaded collection unless
			/// SupportsPartialContentModifications is overridden to return true. Deletions are
			/// allowed on partial content by default.
			/// </summary>
			private void EnsureCanModify(bool allowPartialContent) {
				base.EnsureCanModify();
				if (!allowPartialContent)
					EnsureIsLoaded();
				EnsureCanModifyCore();
			}

			protected virtual bool SupportsPartialContentModifications() {
				return false;
			}

			protected virtual bool SupportsPartialContentDeletions() {
				return true;
			}

			protected virtual void EnsureCanModifyCore() { }

			/// <summary>
			/// Items are always created through BMObject.CreateInstance, so each one is bound to
			/// this collection as its parent collection.
			/// </summary>
			protected sealed override TObject CreateItem() {
				return BMObject.CreateInstance((TCollection) this);
			}

			protected override void CoreAddItem(TObject item) {
				// The manager's index is updated before the base storage, so if the manager call
				// throws, the local storage is left unchanged.
				manager.AddItem(item);
				base.CoreAddItem(item);
			}

			protected override void CoreRemoveItem(TObject item) {
				manager.RemoveItem(item);
				base.CoreRemoveItem(item);
			}

			protected override void CoreClearItemStorage() {
				// The items are passed before the base clears them, because the manager removes
				// them from its index one by one. disposing=false clears the index; the disposing
				// variant below also resets or trims it.
				manager.ClearItems(items, false);
				base.CoreClearItemStorage();
			}

			protected override void CoreDisposeItemStorage() {
				manager.ClearItems(items, true);
				base.CoreDisposeItemStorage();
			}

			internal TObject Resolve(EntityId id) {
				return manager.Resolve((TCollection) this, id);
			}

			public TObject Find(EntityId id) {
				using (OpenAccessibleScope()) {
					return FindInternal(id);
				}
			}

			internal TObject FindInternal(EntityId id) {
				// The manager's index covers every collection it serves, so an item found there
				// that belongs to another collection is treated as not found.
				var item = manager.Find(id);
				if (item == null || item.ParentCollection != (TCollection) this)
					return null;
				return item;
			}

			public void DeleteAll() {
				Delete(null, null);
			}

			public void DeleteAll(IEditClient client) {
				Delete(client, null);
			}

			public void Delete(Func<TObject, bool> itemFilter) {
				Delete(null, itemFilter);
			}

			/// <summary>
			/// Locks and deletes a filtered subset of items in the collection.
			/// </summary>
			/// <param name="client">The <see cref="IEditClient">IEditClient</see> object that controls the object's edit state.</param>
			/// <param name="itemFilter">The filter that identifies the items to be deleted.</param>
			public void Delete(IEditClient client, Func<TObject, bool> itemFilter) {
				using (EditClient.CurrentScope.Open(client)) {
					using (this.OpenSynchronizationScope()) {
						EnsureIsAccessible();
						EnsureIsLoaded();
						if (VisibleCount == 0)
							return;
						// Only the first VisibleCount items are considered; the items past that
						// count are hidden ones. Example: 10 items with 2 hidden gives items 0 to
						// 7. When nothing is visible or the filter matches nothing, the method
						// returns before EnsureCanModify is called.
						IReadOnlyList<TObject> list = (hiddenCount == 0) ? items.AsReadOnlyList() : (IReadOnlyList<TObject>)items.Range(0, VisibleCount);
						if (itemFilter != null) {
							list = list.Where(itemFilter).ToList();
							if (list.Count == 0)
								return;
						}
						EnsureCanModify();
						Delete(list);
					}
				}
			}

			/// <summary>
			/// Write locks for all items are gathered into one request, visited from last to first,
			/// and pushed into the transaction. The locks and the deletions therefore commit
			/// together or are dropped together.
			/// </summary>
			protected virtual void Delete(IReadOnlyList<TObject> items) {
				using (EditClient.DefaultScope.Open(EditClient.Current)) {
					var lockRequest = new LockRequest();
					for (int i = items.Count - 1; i >= 0; i--) {
						CoreComponent.PutComponentLocks(items[i], ref lockRequest, LockType.Write);
					}
					using (var transaction = BeginTransaction()) {
						// PutLocks is called only when at least one component added a lock to the
						// request.
						var lockSet = lockRequest.Count != 0 ? DataManager.PutLocks(lockRequest) : null;
						if (lockSet != null) {
							transaction.Push(lockSet, true);
						}
						DeleteCore(items);
						transaction.Commit();
					}
				}
			}

			/// <summary>
			/// Deletes each item through its own CoreEditableObject.Delete, from last to first. The
			/// caller supplies the transaction and locks, as Delete(items) does.
			/// </summary>
			protected void DeleteCore(IReadOnlyList<TObject> items) {
				for (int i = items.Count - 1; i >= 0; i--) {
					((CoreEditableObject)items[i]).Delete(null);
				}
			}

			protected sealed override bool SupportsPartialContent() {
				return Model.CollectionSupportsPartialContent;
			}

			internal override void UnloadContent() {
				// Only partial-content collections give up their items; other collections keep
				// their content.
				if (SupportsPartialContent()) {
					Unload();
				}
			}

			/// <summary>
			/// Walks the items backward and disposes each one that can unload. Disposal may remove
			/// more than one entry, so i is clamped to the current Count: at i=5 with 3 items left,
			/// i becomes 3 and then 2. Loaded is always cleared, but enumerators are invalidated
			/// and a Reset is raised only when at least one item was disposed.
			/// </summary>
			protected void Unload() {
				bool unloadSucceded = false;
				if (items.Count > 0) {
					SetStateFlags(StateFlags.Unloading, true);
					for (int i = (items.Count - 1); i >= 0; i--) {
						var item = items[i];
						if (item.CanUnloadContent()) {
							item.Dispose();
							i = Math.Min(i, items.Count);
							unloadSucceded = true;
						}
					}
					SetStateFlags(StateFlags.Unloading, false);
				}
				SetStateFlags(StateFlags.Loaded, false);
				if (unloadSucceded) {
					InvalidateEnumerators();
					ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Reset, null));
				}
			}

			/// <summary>
			/// Only persistent, auto-loadable collections pull data through the manager; other
			/// collections are simply marked loaded. If the manager throws, Loading is still
			/// cleared, but Loaded and OnLoaded are skipped.
			/// </summary>
			protected void Load() {
				if (IsPersistent() && Model.CollectionIsAutoLoadable) {
					// case: collection is persistent and supports auto loading
					SetStateFlags(StateFlags.Loading, true);
					try {
						manager.LoadCollection((TCollection) this);
					} finally {
						SetStateFlags(StateFlags.Loading, false);
					}
				}
				SetStateFlags(StateFlags.Loaded, true);
				OnLoaded();
			}

			protected virtual void OnLoaded() { }

			internal virtual TObject LoadItem(DataRecord<TData> content) {
				// If Initialize or AddItem throws, the new item is disposed and the exception is
				// rethrown, so no partly built item is kept.
				var item = CreateItem();
				try {
					item.Initialize(content);
					AddItem(item);
				} catch {
					item.Dispose();
					throw;
				}
				return item;
			}

			#region IBOLoadDelegate Members

			TObject Managers.IBOLoadTarget<TObject, DataRecord<TData>>.LoadItem(DataRecord<TData> content) {
				// Goes through the manager rather than loading straight into this collection, so a
				// hierarchical manager can place the record in the sub-collection of its parent
				// item.
				return manager.LoadItem((TCollection) this, content);
			}

			#endregion IBOLoadDelegate Members

			protected override bool IsLockable() {
				return Model.CollectionIsLockable;
			}

			protected override LockKey GetLockKey() {
				// The key is built from the id of the parent object's component, so all
				// TCollection instances under one parent share a single lock key.
				return LockKey.Create<TCollection>((Guid)CoreComponent.GetId(ParentObject), null);
			}

			/// <summary>
			/// Needs modify and edit permission and a collection that is not being edited. Inside
			/// one transaction it takes the edit lock, pushes the persisted order (the ids in their
			/// new sequence) and an undo command, and then reorders the items in memory. If
			/// GetReorderInfo returns null, the method returns before Commit, so the transaction is
			/// disposed without committing.
			/// </summary>
			protected void UpdateItemOrder(Func<TObject, int> provider) {
				if (provider == null)
					throw new ArgumentNullException("provider");
				using (this.OpenSynchronizationScope()) {
					EnsureCanModify();
					DemandModifyPermission(PermissionSet.Edit);
					EnsureStateCondition(!IsEditing());
					using (var transaction = BeginTransaction()) {
						// load edit lock
						var lockSet = PutEditLock();
						if (lockSet != null) {
							transaction.Push(lockSet, true);
						}
						// update order
						var values = GetReorderInfo(provider);
						if (values == null)
							return;
						var idSet = new EntityId[values.Length];
						for (int i = 0; i < values.Length; i++)
							idSet[i] = values[i].Id;
						transaction.Push(Modification.UpdateEntityOrder<TObject>(new DataContainer<EntityId>(idSet)), ComponentContext);
						transaction.Push(GetUndoReorderCommand(), false);
						ReorderItems(values);
						transaction.Commit();
					}
				}
			}
		}
	}
}
