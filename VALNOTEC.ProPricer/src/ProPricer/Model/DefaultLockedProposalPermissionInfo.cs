/*
 * Holds a workspace's default permissions for locked proposals as a single entity keyed by the
 * workspace id. When the workspace is not yet persistent, Initialize starts from an empty data
 * object marked as holding master and detail data; otherwise it pulls both from the data manager.
 * RefreshContent reloads both levels and signals the change. After each change, the workspace's
 * locked-proposal permission manager is notified when it exists.
 */
#region Using Directives


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

#endregion

namespace VALNOTEC.ProPricer.Model {
  /// <summary>Represents the default permissions for locked proposals.</summary>
  [BMSingleton]
  public sealed class DefaultLockedProposalPermissionInfo : PermissionInfo {
    private DefaultLockedProposalPermissionInfo() { }

    #region Initialization

    /// <summary>
    /// id must be set from the workspace before PullContent, which fetches by id.
    /// </summary>
    internal void Initialize(Workspace parent) {
      Parent = parent;
      OnPreInitialize();
      id = parent.Id;

      PermissionInfoData data;
      // A workspace that is not persistent has nothing stored to pull, so fresh data is flagged as
      // already holding both levels.
      if (!parent.IsPersistent()) {
        data = new PermissionInfoData();
        data.DataFlags = CoreDataFlags.Master | CoreDataFlags.Detail;
      }
      else data = PullContent(CoreDataFlags.Master | CoreDataFlags.Detail);

      base.Initialize(data);
    }

    public static BODescriptor GetDescriptor() {
      return BODescriptor.GetDescriptor<RolePermissionInfo>();
    }

    protected override BODescriptor GetComponentDescriptor() {
      return GetDescriptor();
    }

    public Workspace Parent { get; private set; }

    internal Workspace ParentEntity {
      get { return Parent; }
    }

    #endregion

    #region Parent

    protected override CoreObject GetParentObject() {
      return Parent;
    }

    protected override LockKey GetLockKey() {
      return LockKey.Create<DefaultLockedProposalPermissionInfo>(id);
    }

    #endregion

    #region DataManager

    internal sealed override Modification GetUpdateCommand(PermissionInfoData data) {
      return Modification.UpdateEntity<DefaultLockedProposalPermissionInfo, PermissionInfoData>(id, data);
    }

    protected override PermissionInfoData PullContent(CoreDataFlags flags) {
      return DataManager.GetEntityData<DefaultLockedProposalPermissionInfo, PermissionInfoData>(id, flags);
    }

    /// <summary>
    /// Reloads master and detail data into the buffer, then raises ContentChanged so listeners see
    /// the new values.
    /// </summary>
    internal void RefreshContent() {
      UpdateContent(PullContent(CoreDataFlags.Master | CoreDataFlags.Detail));
      ContentChanged();
    }
    #endregion

    protected override BODataBuffer CreateDataBuffer() {
      return new DefaultLockedProposalPermissionInfoDataBuffer();
    }

    /// <summary>
    /// Per-proposal permission info reads these defaults, so the manager is told after every
    /// change; it is skipped while the manager has not been created.
    /// </summary>
    protected override void OnChanged() {
      base.OnChanged();

      var manager = Parent.SubEntityManager.lockedProposalPermissionInfoManager;
      if (manager != null) manager.OnDefaultPermissionInfoChanged();
    }

    protected override PermissionInfoType GetPermissionInfoType() { return PermissionInfoType.LockedProposal; }
  }
}
