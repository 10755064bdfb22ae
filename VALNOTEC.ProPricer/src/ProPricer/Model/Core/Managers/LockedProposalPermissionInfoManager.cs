/*
 * Caches locked-proposal permission records in memory, keyed by the (proposal id, user id) pair,
 * and keeps them loaded only while at least one open view covers them. Open pulls the stored
 * records for the view's parent, pins the cached items the view includes, and loads the missing
 * ones. Close undoes these pins. The modification-service callbacks merge external creates,
 * updates and deletes into the cache, and disposing a Proposal or User drops every item that
 * refers to it. Initialize must run first, because it creates the buffers and registers with the
 * Proposal and User managers.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class LockedProposalPermissionInfoManager :
    BOManager<Workspace, LockedProposalPermissionInfo>,
    IBOSubItemManager<Proposal>,
    IBOSubItemManager<User>,
    IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData>
  {
    /// <summary>
    /// One item per (proposal id, user id) pair; Find looks items up by this pair, and FindCore
    /// looks them up by entity id.
    /// </summary>
    private KeyedSetBuffer<(EntityId proposalId, EntityId userId), LockedProposalPermissionInfo> items;
    /// <summary>
    /// The views currently open. An item is pinned once for each open view that includes its pair,
    /// which matches the single Unpin that Close does for each view.
    /// </summary>
    private SetBuffer<LockedProposalPermissionInfoView> views;

    internal SystemEntityManager ParentManager { get { return (SystemEntityManager)base.ParentManager; } }

    protected override void Initialize()
    {
      base.Initialize();

      items = KeyProvider.CreateKeyedSetBuffer<(EntityId proposalId, EntityId userId), LockedProposalPermissionInfo>();
      views = new SetBuffer<LockedProposalPermissionInfoView>(0);

      // Registers this manager so that external create, update and delete batches for this entity
      // type reach the callbacks below.
      RegisterModificationService<IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData>>(this);

      ParentManager.Proposal.AddSubManager(this);
      ParentManager.User.AddSubManager(this);
    }

    internal override IEnumerable<LockedProposalPermissionInfo> GetItems()
    {
      return items;
    }

    internal void Open(LockedProposalPermissionInfoView view)
    {
      var pullResult = PullContent(view.Parent); // Ждем пока загрузится БД до добавления вью, чтобы не было повторной загрузки
      foreach (var item in items)
      {
        // Pins each cached item once for this view. Items loaded in the next loop are pinned there
        // instead.
        if (view.Include(item.Proposal.Id, item.User.Id))
          item.Pin();
      }
      foreach (var content in pullResult)
      {
        var item = Find(content.Data.ProposalId, content.Data.UserId);
        if (item == null)
          Load(content).Pin();
      }
      
      // The view is added only after the loops above, so GetItem and CreateEntities do not pin for
      // it until Open has finished.
      views.Add(view);
      view.manager = this;
    }

    internal void Close(LockedProposalPermissionInfoView view)
    {
      view.manager = null;
      views.Remove(view);
      // Walks backwards by index, which keeps the remaining indices valid if an item leaves the
      // set during the loop.
      for (int i = items.Count - 1; i >= 0; i--)
      {
        var item = items.GetAt(i);
        if (view.Include(item.Proposal.Id, item.User.Id))
          item.Unpin();
      }
    }

    /// <summary>
    /// Lazily yields the cached items that this view includes and that report overrides. Items not
    /// yet cached are never produced.
    /// </summary>
    internal IEnumerable<LockedProposalPermissionInfo> GetOverriddenItems(LockedProposalPermissionInfoView view)
    {
      foreach (var item in items)
      {
        if (view.Include(item.Proposal.Id, item.User.Id) && item.ContainsOverridesInternal())
          yield return item;
      }
    }

    /// <summary>
    /// A cached item is returned unless overriddenOnly is set and it has no overrides. If the pair
    /// is not cached, an item with default content is created only when overriddenOnly is false and
    /// some open view includes the pair. For example, with two including views the new item is
    /// pinned twice; with none, the result is null.
    /// </summary>
    internal LockedProposalPermissionInfo GetItem(Proposal proposal, User user, bool overriddenOnly)
    {
      var item = Find(proposal.Id, user.Id);
      if (item != null)
        return overriddenOnly && !item.ContainsOverridesInternal() ? null : item;
      if (overriddenOnly)
        return null;

      foreach (var view in views)
      {
        if (view.Include(proposal.Id, user.Id))
        {
          if (item == null)
          {
            item = new LockedProposalPermissionInfo(this, proposal, user, default);
            items.Add(item);
          }
          item.Pin();
        }
      }
      return item;
    }

    internal void Unload(LockedProposalPermissionInfo item)
    {
      items.Remove(item.Key);
      item.Dispose();
    }

    private void Unload(int index)
    {
      items.RemoveAt(index).Dispose();
    }

    /// <summary>
    /// Resolves the proposal and user from the record's ids, then adds the item to the cache.
    /// Pinning is left to the caller.
    /// </summary>
    private LockedProposalPermissionInfo Load(DataRecord<LockedProposalPermissionData> content)
    {
      var item = new LockedProposalPermissionInfo(
        this,
        ParentManager.Proposal.Resolve(content.Data.ProposalId),
        ParentManager.User.Resolve(content.Data.UserId),
        content);
      items.Add(item);
      return item;
    }

    private LockedProposalPermissionInfo Find(EntityId proposalId, EntityId userId)
    {
      return KeyedSet.Find(items, (proposalId, userId))
        .GetValueOrDefault();
    }

    /// <summary>
    /// Linear scan by entity id that skips items for which IsNew() is true.
    /// </summary>
    internal override LockedProposalPermissionInfo FindCore(EntityId id)
    {
      foreach (var item in items)
        if (!item.IsNew() && item.Id == id)
          return item;
      return null;
    }

    private DataContainer<DataRecord<LockedProposalPermissionData>> PullContent(BusinessEntity parent)
    {
      // Always requests Master and Detail data. Master1 is added only when the view's parent is a
      // User.
      var flags = CoreDataFlags.Master | CoreDataFlags.Detail;
      if (parent is User)
        flags |= CoreDataFlags.Master1;

      return DataManager.GetEntityDataSet<LockedProposalPermissionInfo, LockedProposalPermissionData>(parent.Id, flags);
    }

    #region IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData> Members

    void IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData>.CreateEntities(
      DataContainer<DataRecord<LockedProposalPermissionData>> dataSet,
      DataContainer<EntityId> parentIdSet)
    {
      // An existing item takes the external update. Otherwise a record is loaded only if some open
      // view includes its pair, and it is then pinned once per including view.
      foreach (var content in dataSet)
      {
        var item = Find(content.Data.ProposalId, content.Data.UserId);
        if (item != null)
          item.ApplyExternalUpdate(content);
        else
        {
          foreach (var view in views)
          {
            if (view.Include(content.Data.ProposalId, content.Data.UserId))
            {
              // Не вынося наружу на случай многократной загрузки item
              if (item == null)
                item = Load(content);
              item.Pin();
            }
          }
        }
      }
    }

    void IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData>.UpdateEntities(
      DataContainer<DataRecord<LockedProposalPermissionData>> dataSet)
    {
      // Only records that are already cached are updated; records for other pairs are ignored.
      foreach (var content in dataSet)
      {
        var item = Find(content.Data.ProposalId, content.Data.UserId);
        if (item != null)
          item.ApplyExternalUpdate(content);
      }
    }

    void IEntityModificationService<LockedProposalPermissionInfo, LockedProposalPermissionData>.DeleteEntities(
      DataContainer<EntityId> idSet)
    {
      foreach (var id in idSet)
      {
        var item = FindCore(id);
        if (item != null)
          item.ApplyExternalDelete();
      }
    }

    #endregion

    #region IBOSubItemManager<Proposal> Members

    /// <summary>
    /// Runs backwards because Unload(i) removes at that index.
    /// </summary>
    void IBOSubItemManager<Proposal>.DisposeContent(Proposal parent)
    {
      for (int i = items.Count - 1; i >= 0; i--)
        if (items.GetAt(i).Proposal == parent)
          Unload(i);
    }

    #endregion

    #region IBOSubItemManager<User> Members

    void IBOSubItemManager<User>.DisposeContent(User parent)
    {
      for (int i = items.Count - 1; i >= 0; i--)
        if (items.GetAt(i).User == parent)
          Unload(i);
    }

    #endregion

    /// <summary>
    /// Every cached item is told its content changed, whether or not it has overrides.
    /// </summary>
    internal void OnDefaultPermissionInfoChanged()
    {
      foreach (var item in items)
        item.ContentChanged();
    }

    #region Not Supporteds

    void IBOSubItemManager<Proposal>.Initialize(BOManager<Proposal> parentManager)  {  }

    void IBOSubItemManager<Proposal>.InitializeNewContent(Proposal parent) { }

    void IBOSubItemManager<Proposal>.DeleteContent(Proposal parent, IUndoContext undoContext) { }

    void IBOSubItemManager<Proposal>.UnloadContent(Proposal parent) { }

    void IBOSubItemManager<Proposal>.RefreshContent(Proposal parent) { }

    void IBOSubItemManager<User>.Initialize(BOManager<User> parentManager) { }

    void IBOSubItemManager<User>.InitializeNewContent(User parent) { }

    void IBOSubItemManager<User>.DeleteContent(User parent, IUndoContext undoContext) { }

    void IBOSubItemManager<User>.UnloadContent(User parent) { }

    void IBOSubItemManager<User>.RefreshContent(User parent) { }

    /// <summary>
    /// Items are reached only through their pair or through FindCore, never through the base
    /// resolve paths.
    /// </summary>
    protected override LockedProposalPermissionInfo TryResolve(EntityId id) { throw BOManager.NotSupported(); }

    protected override LockedProposalPermissionInfo GetItemCore() { throw BOManager.NotSupported(); }

    protected override LockedProposalPermissionInfo ResolveItemCore() { throw BOManager.NotSupported(); }

    #endregion
  }
}
