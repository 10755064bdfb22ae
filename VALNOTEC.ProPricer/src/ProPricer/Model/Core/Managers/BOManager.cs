/*
 * Builds a tree of managers for core objects. A root manager holds one object, which also serves
 * as the component context and data manager for every manager below it. Sub-managers attach to a
 * parent manager and reach the root for shared services. Each level holds either one collection
 * per parent object or a single content item per parent object. Notifications such as reference
 * resolution, currency change, tag change and algorithm change run depth first: a manager handles
 * its own items, then passes the call to its sub-managers. Lifecycle calls on child content run in
 * registration order for initialize and delete, and in reverse order for unload, dispose and
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal abstract class BOManager
  {
    /// <summary>
    /// Root managers return null here; RootManager and IsRootManager rely on that to find the top
    /// of the tree.
    /// </summary>
    protected abstract BOManager GetParentManager();

    internal BOManager ParentManager =>
      GetParentManager();

    /// <summary>
    /// Follows parent links until one is null. Example: a content manager under a collection
    /// manager under a root reaches the root in two steps.
    /// </summary>
    internal BOManager RootManager
    {
      get
      {
        var scan = this;
        BOManager parent;
        for (; (parent = scan.ParentManager) != null; scan = parent)
          ;
        return scan;
      }
    }

    internal abstract DataManager DataManager
    {get;}

    internal abstract IComponentContext Context
    {get;}

    /// <summary>
    /// Callers wrap public entry points in a using block so all work on the model runs under the
    /// workspace's synchronization scope.
    /// </summary>
    internal Workspace.SynchronizationScope OpenSynchronizationScope() =>
      Context.Workspace.OpenSynchronizationScope();

    internal bool IsRootManager =>
      GetParentManager() == null;

    /// <summary>
    /// Callers that need GetItem or ResolveItem must check this first; the base answer is false,
    /// root managers answer true, and parent content managers take the answer from their parent.
    /// </summary>
    internal virtual bool IsSingleItemManager =>
      false;

    internal abstract void RegisterModificationService<TService>(TService service)
      where TService: IDataService;

    internal abstract void ResolveReferences(ProposalLibraryReferenceResolver resolver);

    internal abstract void ProposalCurrencyChange(ProposalCurrencyChangeOperation operation);

    internal abstract void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context);

    internal abstract void OnAlgorithmChanged(AlgorithmChangedContext context);

    protected virtual void Initialize()
    {
    }

    internal virtual void Dispose()
    {
    }

    /// <summary>
    /// These helpers return the exception rather than throw it, so call sites can write throw
    /// NotSupported().
    /// </summary>
    protected static Exception NotSupported() => new NotSupportedException();
    protected static Exception InvalidOperation() => new InvalidOperationException();
    protected static Exception KeyNotFound() => new System.Collections.Generic.KeyNotFoundException();
  }

  internal abstract class BOManager<TObject>:
    BOManager 
    where TObject: class, ICoreObject, IIdProvider
  {
    /// <summary>
    /// These flags are computed once for each closed TObject type. When a flag is true, the
    /// matching cast of GetItems() to a sequence of that interface succeeds through covariance.
    /// </summary>
    static readonly bool IsObjectLibraryReferenceContainer = typeof(ILibraryReferenceContainer).IsAssignableFrom(typeof(TObject));
    static readonly bool IsObjectProposalCurrencyChangeTarget = typeof(IProposalCurrencyChangeTarget).IsAssignableFrom(typeof(TObject));
    /// <summary>
    /// Tag notifications require both the interface and the BusinessObject base, because the loop
    /// casts items to BusinessObject.
    /// </summary>
    static readonly bool IsAccessTagNode = typeof(TObject).Is<IAccessTagNode>() && typeof(TObject).Is<BusinessObject>();
    static readonly bool IsAlgorithmChangeHandler = typeof(IAlgorithmChangeHandler).IsAssignableFrom(typeof(TObject));

    /// <summary>
    /// Registration order decides the order of notifications. The field is set to null by Dispose,
    /// so the manager must not be used afterwards.
    /// </summary>
    DequeBuffer<IBOSubItemManager<TObject>> subItemManagers = new DequeBuffer<IBOSubItemManager<TObject>>(0);

    /// <summary>
    /// Resolve may load or create the item and throws KeyNotFoundException if it still cannot be
    /// found; Find only returns items already present and gives null otherwise.
    /// </summary>
    public TObject Resolve(EntityId id)
    {
      using (OpenSynchronizationScope())
        return ResolveCore(id);
    }

    /// <summary>
    /// This form is for callers that already hold the synchronization scope.
    /// </summary>
    internal TObject ResolveCore(EntityId id)
    {
      var item = TryResolveInternal(id);
      if (item != null)
        return item;
      else
        throw KeyNotFound();
    }

    internal TObject TryResolveInternal(EntityId id)
    {
      return TryResolve(id);
    }
    
    public TObject Find(EntityId id)
    {
      using (OpenSynchronizationScope())
        return FindCore(id);
    }

    protected abstract TObject TryResolve(EntityId id);
    internal abstract TObject FindCore(EntityId id);

    protected void EnsureIsSingleItemManager()
    {
      if (!IsSingleItemManager)
        throw NotSupported();
    }

    internal TObject GetItem()
    {
      EnsureIsSingleItemManager();
      return GetItemCore();
    }

    /// <summary>
    /// Unlike GetItem, this may create or load the single item, and it throws instead of returning
    /// null.
    /// </summary>
    internal TObject ResolveItem()
    {
      EnsureIsSingleItemManager();
      var item = ResolveItemCore();
      if (item != null)
        return item;
      else
        throw KeyNotFound();
    }

    protected abstract TObject GetItemCore();
    protected abstract TObject ResolveItemCore();
    internal abstract IEnumerable<TObject> GetItems();

    /// <summary>
    /// Nothing checks for duplicates, so a manager added twice receives every notification twice.
    /// </summary>
    internal void AddSubManager(IBOSubItemManager<TObject> item)
    {
      subItemManagers.Add(item);
    }

    internal virtual void OnInitializeNew(TObject item)
    {
      foreach (var manager in subItemManagers)
        manager.InitializeNewContent(item);
    }

    internal virtual void DeleteChildContent(TObject item, IUndoContext undoContext)
    {
      foreach (var manager in subItemManagers)
        manager.DeleteContent(item, undoContext);
    }

    /// <summary>
    /// Reverse order lets sub-managers registered later, which may depend on earlier ones, release
    /// content first.
    /// </summary>
    internal virtual void UnloadChildContent(TObject item)
    {
      for (int s = subItemManagers.Count - 1; s >= 0; s--)
        subItemManagers[s].UnloadContent(item);
    }

    internal virtual void DisposeChildContent(TObject item)
    {
      for (int s = subItemManagers.Count - 1; s >= 0; s--)
        subItemManagers[s].DisposeContent(item);
    }

    internal virtual void RefreshChildContent(TObject item)
    {
      for (int s = subItemManagers.Count - 1; s >= 0; s--)
        subItemManagers[s].RefreshContent(item);
    }

    /// <summary>
    /// The caller keeps the sub-manager in its own field, passed by ref, so the manager is created
    /// the first time it is needed. The check and creation happen inside the synchronization scope,
    /// and the parent link is set through Initialize before the manager is registered.
    /// </summary>
    internal TSubManager GetSubManager<TSubManager>(ref TSubManager manager)
      where TSubManager: BOManager, IBOSubItemManager<TObject>
    {
      using (OpenSynchronizationScope())
      {
        if (manager == null)
        {
          manager = DefaultFactory<TSubManager>.CreateInstance();
          manager.Initialize(this);
          subItemManagers.Add(manager);
        }
        return manager;
      }
    }

    /// <summary>
    /// The cast assumes each registered sub-manager derives from BOManager, which the constraint on
    /// GetSubManager ensures for managers created there.
    /// </summary>
    internal override void Dispose()
    {
      for (int s = subItemManagers.Count - 1; s >= 0; s--)
        ((BOManager) subItemManagers[s]).Dispose();
      subItemManagers = null;
      base.Dispose();
    }

    /// <summary>
    /// Items are handled before the call goes down to sub-managers, so parent objects have their
    /// references resolved before their children.
    /// </summary>
    internal override void ResolveReferences(ProposalLibraryReferenceResolver resolver)
    {
      if (IsObjectLibraryReferenceContainer)
      {
        foreach (var item in GetItems() as IEnumerable<ILibraryReferenceContainer>)
          item.ResolveReferences(resolver);
      }
      foreach (var manager in subItemManagers)
        ((BOManager) manager).ResolveReferences(resolver);
    }

    /// <summary>
    /// Follows the same depth-first order as ResolveReferences; the operation processes each item
    /// that can handle a currency change.
    /// </summary>
    internal override void ProposalCurrencyChange(ProposalCurrencyChangeOperation operation)
    {
      if (IsObjectProposalCurrencyChangeTarget)
      {
        foreach (var item in GetItems() as IEnumerable<IProposalCurrencyChangeTarget>)
          operation.Process(item);
      }
      foreach (var manager in subItemManagers)
        ((BOManager) manager).ProposalCurrencyChange(operation);
    }

    /// <summary>
    /// Follows the same depth-first order, calling each BusinessObject item before its child
    /// managers.
    /// </summary>
    internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
    {
      if (IsAccessTagNode)
      {
        foreach (var item in GetItems() as IEnumerable<BusinessObject>)
          item.OnCurrentUserAllowedTagsChanging(context);
      }
      foreach (var manager in subItemManagers)
        ((BOManager) manager).OnCurrentUserAllowedTagsChanging(context);
    }

    /// <summary>
    /// Follows the same depth-first order for items that handle algorithm changes.
    /// </summary>
    internal override void OnAlgorithmChanged(AlgorithmChangedContext context)
    {
      if (IsAlgorithmChangeHandler)
      {
        foreach (var item in GetItems() as IEnumerable<IAlgorithmChangeHandler>)
          item.OnAlgorithmChanged(context);
      }
      foreach (var manager in subItemManagers)
        ((BOManager) manager).OnAlgorithmChanged(context);
    }
  }

  /// <summary>
  /// Top of the tree: manages exactly one object, which is also the context for every manager below
  /// it and owns the data manager.
  /// </summary>
  internal abstract class BORootManager<TObject>: BOManager<TObject> 
    where TObject: CoreObject, IIdProvider, IComponentContext
  {
    TObject item;
    /// <summary>
    /// Maps each service type to one registered service. Sub-managers register here through
    /// RootManager.
    /// </summary>
    MapBuffer<Type, object> modificationServices = new MapBuffer<Type, object>(maxStaticCount: 0);

    /// <summary>
    /// The item is stored before Initialize runs, so Initialize and the sub-managers it creates can
    /// reach Item, Context and DataManager.
    /// </summary>
    internal static TManager GetManager<TManager>(ref TManager manager, TObject item) where TManager : BORootManager<TObject>
    {
        using (item.OpenSynchronizationScope())
      {
        if (manager == null)
        {
          manager = DefaultFactory<TManager>.CreateInstance();
          manager.item = item;
          manager.Initialize();
        }
        return manager;
      }
    }

    internal TObject Item =>
      item;

    protected sealed override BOManager GetParentManager() =>
      null;
    
    internal sealed override DataManager DataManager =>
      item.DataManager;

    internal sealed override IComponentContext Context =>
      item;

    internal sealed override bool IsSingleItemManager =>
      true;

    internal sealed override IEnumerable<TObject> GetItems() => Iterators.Single(item);

    protected override TObject GetItemCore()
    {
      return item;
    }

    /// <summary>
    /// There is nothing to load at the root, so resolving just returns the held item.
    /// </summary>
    protected override TObject ResolveItemCore()
    {
      return item;
    }

    /// <summary>
    /// Returns null when no item is held or the id differs.
    /// </summary>
    internal sealed override TObject FindCore(EntityId id)
    {
      var item = this.item;
      if (item != null && item.Id == id)
        return item;
      else
        return null;
    }

    protected sealed override TObject TryResolve(EntityId id)
    {
      return FindCore(id);
    }
    
    /// <summary>
    /// The key is the generic argument, not the runtime type of service. Example: a parent content
    /// manager registers under IEntityModificationService&lt;TObject,TData&gt;, and only an
    /// executor for that exact interface finds it.
    /// </summary>
    internal sealed override void RegisterModificationService<TService>(TService service)
    {
      modificationServices.Add(typeof(TService), service);
    }

    /// <summary>
    /// When no service is registered for TService, nothing happens.
    /// </summary>
    internal void ApplyModification<TService>(IDataServiceExecutor<TService> executor)
      where TService: IDataService
    {
      if (modificationServices.TryGetValue(typeof(TService), out var service))
        executor.Execute((TService) service);
    }

    /// <summary>
    /// The map is cleared before the base disposes sub-managers in reverse order.
    /// </summary>
    internal override void Dispose()
    {
      modificationServices = null;
      base.Dispose();
    }
  }

  /// <summary>
  /// Manager one level below a parent manager. It gets the data manager, context and modification
  /// service registry from the root, and receives lifecycle calls from its parent through
  /// IBOSubItemManager.
  /// </summary>
  internal abstract class BOManager<TParent,TObject>: BOManager<TObject>, IBOSubItemManager<TParent>
    where TParent: class, ICoreObject, IIdProvider
    where TObject: class, ICoreObject, IIdProvider
  {
    BOManager<TParent> parentManager;

    internal new BOManager<TParent> ParentManager => parentManager;
    /// <summary>
    /// Both the typed and the base parent accessors read the same field, which is set only by
    /// IBOSubItemManager.Initialize.
    /// </summary>
    protected sealed override BOManager GetParentManager() => parentManager;

    /// <summary>
    /// Each access walks up to the root again, so this is not cached.
    /// </summary>
    internal sealed override DataManager DataManager => RootManager.DataManager;

    internal sealed override IComponentContext Context => RootManager.Context;

    internal sealed override void RegisterModificationService<TService>(TService service)
    {
      RootManager.RegisterModificationService(service);
    }

    /// <summary>
    /// The parent is set before Initialize runs, so overrides can already reach RootManager and
    /// register services.
    /// </summary>
    void IBOSubItemManager<TParent>.Initialize(BOManager<TParent> parentManager)
    {
      this.parentManager = parentManager;
      Initialize();
    }

    /// <summary>
    /// Explicit interface members forward to protected virtuals whose default is to do nothing, so
    /// subclasses override only the events they need.
    /// </summary>
    void IBOSubItemManager<TParent>.InitializeNewContent(TParent parent) => InitializeNewContent(parent);
    void IBOSubItemManager<TParent>.DeleteContent(TParent parent, IUndoContext undoContext) => DeleteContent(parent, undoContext);
    void IBOSubItemManager<TParent>.UnloadContent(TParent parent) => UnloadContent(parent);
    void IBOSubItemManager<TParent>.DisposeContent(TParent parent) => DisposeContent(parent);
    void IBOSubItemManager<TParent>.RefreshContent(TParent parent) => RefreshContent(parent);

    protected virtual void InitializeNewContent(TParent parent)
    {
    }

    protected virtual void DeleteContent(TParent parent, IUndoContext undoContext)
    {
    }

    protected virtual void UnloadContent(TParent parent)
    {
    }

    protected virtual void DisposeContent(TParent parent)
    {
    }

    protected virtual void RefreshContent(TParent parent)
    {
    }

    /// <summary>
    /// With no id, the parent manager must manage a single item, otherwise NotSupportedException is
    /// thrown. With an id, only a parent that is already present is returned, or null.
    /// </summary>
    protected TParent GetParent(Optional<EntityId> parentId)
    {
      if (!parentId.HasValue)
        return ParentManager.GetItem();
      else
        return GetParent(parentId.Value);
    }

    protected TParent GetParent(EntityId parentId)
    {
      return ParentManager.FindCore(parentId);
    }

    /// <summary>
    /// Same choice as GetParent, but may load the parent and throws KeyNotFoundException if it is
    /// missing.
    /// </summary>
    protected TParent ResolveParent(Optional<EntityId> parentId)
    {
      if (!parentId.HasValue)
        return ParentManager.ResolveItem();
      else
        return ResolveParent(parentId.Value);
    }

    protected TParent ResolveParent(EntityId parentId)
    {
      return ParentManager.ResolveCore(parentId);
    }
  }

  /// <summary>
  /// Stores the managed objects of each parent in one collection held by that parent, created on
  /// first resolve and cleared on dispose.
  /// </summary>
  internal abstract class BOManager<TParent,TCollection,TObject>: BOManager<TParent,TObject>
    where TParent: class, ICoreObject, IIdProvider
    where TCollection: CoreCollection, ICoreCollection<TObject>
    where TObject: class, ICoreObject, IIdProvider
  {
    internal sealed override bool IsSingleItemManager  => false;

    protected abstract TCollection GetCollectionValue(TParent parent);
    protected abstract void SetCollectionValue(TParent parent, TCollection value);
    protected abstract void InitializeCollection(TCollection target, TParent parent);

    /// <summary>
    /// A collection manager has no single item, which matches IsSingleItemManager being false.
    /// </summary>
    protected sealed override TObject GetItemCore() => throw NotSupported();
    protected sealed override TObject ResolveItemCore() => throw NotSupported();

    /// <summary>
    /// True when the parent manager holds one object, so only one collection exists in the tree at
    /// this level.
    /// </summary>
    internal bool IsSingleCollectionManager => ParentManager.IsSingleItemManager;

    /// <summary>
    /// Never creates the collection; it returns null for a null parent or for a collection not yet
    /// loaded.
    /// </summary>
    internal TCollection GetCollection(TParent parent)
    {
      if (parent == null)
        return null;
      return GetCollectionValue(parent);
    }

    /// <summary>
    /// Creates and initializes the collection only when none is stored and the parent can load
    /// content; otherwise it may return null.
    /// </summary>
    internal TCollection ResolveCollection(TParent parent)
    {
      using (OpenSynchronizationScope())
      {
        parent.Component.EnsureIsAccessible();
        var value = GetCollectionValue(parent);
        if (value == null && parent.Component.CanLoadContent())
        {
          value = DefaultFactory<TCollection>.CreateInstance();
          // The collection is stored on the parent before initialization, so code called from
          // InitializeCollection that reads the parent's collection sees this instance rather than
          // starting another.
          SetCollectionValue(parent, value);
          try
          {
            InitializeCollection(value, parent);
          }
          catch
          {
            // On failure the slot is reset, so the next resolve starts over instead of seeing a
            // half-initialized collection.
            SetCollectionValue(parent, null);
            throw;
          }
        }
        return value;
      }
    }

    protected override void DeleteContent(TParent parent, IUndoContext undoContext)
    {
      // Collections that were never loaded are skipped.
      var collection = GetCollectionValue(parent);
      collection?.DeleteContent(undoContext);
    }

    protected override void DisposeContent(TParent parent)
    {
      var collection = GetCollectionValue(parent);
      if (collection != null)
      {
        collection.Dispose();
        // Clearing the field makes the next ResolveCollection build a fresh collection.
        SetCollectionValue(parent, null);
      }
    }
  }

  /// <summary>
  /// Manages content of which each parent holds at most one item, in a field that GetItemRef
  /// exposes by reference. It also serves as the root's modification service for these entities,
  /// applying outside data updates to items already loaded.
  /// </summary>
  internal abstract class BOParentContentManager<TParent,TObject,TData>: BOManager<TParent,TObject>, IEntityModificationService<TObject,TData>
    where TParent: class, ICoreObject, IIdProvider
    where TObject: EntityModels.BusinessEntity<TData>, IParentContent
    where TData: CoreEntityData
  {
    /// <summary>
    /// A single parent means a single item, so this follows the parent manager.
    /// </summary>
    internal sealed override bool IsSingleItemManager  => ParentManager.IsSingleItemManager;

    protected abstract ref TObject GetItemRef(TParent parent);
    protected abstract void InitializeItem(TObject target, TParent parent);

    protected override void Initialize()
    {
      base.Initialize();
      // Registers with the root under the interface type, so ApplyModification calls for
      // IEntityModificationService<TObject,TData> reach this manager.
      RegisterModificationService<IEntityModificationService<TObject,TData>>(this);
    }

    /// <summary>
    /// Parents whose slot is empty are skipped, so only loaded items are listed.
    /// </summary>
    internal sealed override IEnumerable<TObject> GetItems()
    {
      return
        ParentManager.
          GetItems().
            Select(parent => GetItemRef(parent)).
              Where(item => item != null);
    }

    protected sealed override TObject GetItemCore()
    {
      return GetItemCore(ParentManager.GetItem());
    }

    protected sealed override TObject ResolveItemCore()
    {
      return ResolveItemCore(ParentManager.ResolveItem());
    }

    /// <summary>
    /// For a parent manager with many items, the parent is looked up by the item's own id, so an
    /// item is found only when it carries the same id as its parent. The id check then rejects a
    /// single parent's item whose id differs.
    /// </summary>
    internal sealed override TObject FindCore(EntityId id)
    {
      var parent = IsSingleItemManager ? ParentManager.GetItem() : ParentManager.Find(id);
      var item = GetItemCore(parent);
      if (item != null && item.Id == id)
        return item;
      else
        return null;
    }

    protected sealed override TObject TryResolve(EntityId id)
    {
      // Unlike FindCore, this throws KeyNotFoundException when the parent cannot be resolved.
      var parent = IsSingleItemManager ? ParentManager.ResolveItem() : ParentManager.ResolveCore(id);
      var item = ResolveItemCore(parent);
      // If the parent cannot load content, item stays null and null is returned.
      if (item != null && item.Id == id)
        return item;
      else
        return null;
    }

    /// <summary>
    /// Never creates the item; a null parent or an empty slot gives null.
    /// </summary>
    protected TObject GetItemCore(TParent parent)
    {
      return
        parent == null ?
          null :
          GetItemRef(parent);
    }

    /// <summary>
    /// The parent must not be null. The new instance is written into the parent's slot through the
    /// ref before InitializeItem runs, so the slot already holds it during initialization. If
    /// initialization throws, the slot is cleared again.
    /// </summary>
    protected TObject ResolveItemCore(TParent parent)
    {
      ref var item = ref GetItemRef(parent);
      if (item == null && parent.Component.CanLoadContent())
      {
        item = DefaultFactory<TObject>.CreateInstance();
        try
        {
          InitializeItem(item, parent);
        }
        catch
        {
          item = null;
          throw;
        }
      }
      return item;
    }

    internal TObject ResolveItem(TParent parent)
    {
      using (OpenSynchronizationScope())
      {
        parent.Component.EnsureIsAccessible();
        return ResolveItemCore(parent);
      }
    }

    /// <summary>
    /// Items never loaded have nothing to delete.
    /// </summary>
    protected sealed override void DeleteContent(TParent parent, IUndoContext undoContext)
    {
      var item = GetItemRef(parent);
      item?.DeleteContent(undoContext);
    }

    protected sealed override void DisposeContent(TParent parent)
    {
      // The slot is passed by reference, so the helper acts on the parent's field itself and not
      // on a copy.
      CoreComponent.Dispose(ref GetItemRef(parent));
    }

    protected sealed override void RefreshContent(TParent parent)
    {
      var item = GetItemRef(parent);
      if (item != null)
        RefreshItem(item);
    }

    /// <summary>
    /// Records for items not loaded are skipped. When a record carries a copy source id, the item's
    /// child content is refreshed as well, after the update.
    /// </summary>
    void IEntityModificationService<TObject, TData>.UpdateEntities(DataContainer<DataRecord<TData>> dataSet)
    {
      foreach (var record in dataSet)
      {
        var item = FindCore(record.Id);
        if (item != null)
        {
          item.ApplyExternalUpdate(record.Data);
          if (record.Data.CopySourceId.HasValue)
            RefreshChildContent(item);
        }
      }
    }

    /// <summary>
    /// Creation and deletion are not available through this service, and both calls throw
    /// NotSupportedException.
    /// </summary>
    void IEntityModificationService<TObject, TData>.CreateEntities(DataContainer<DataRecord<TData>> dataSet, DataContainer<EntityId> parentIdSet)
    {
      throw NotSupported();
    }

    void IEntityModificationService<TObject, TData>.DeleteEntities(DataContainer<EntityId> idSet)
    {
      throw NotSupported();
    }

    /// <summary>
    /// Hook for subclasses, called by RefreshContent only when the parent's item is loaded.
    /// </summary>
    protected virtual void RefreshItem(TObject target)
    {
    }
  }
}
