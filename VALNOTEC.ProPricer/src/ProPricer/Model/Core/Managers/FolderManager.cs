using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class FolderManager : BusinessEntity<Library, FolderCollection, Folder, FolderData, FolderDataBuffer, BOEditContext<FolderDataBuffer>>.BMManager
  {
    private FolderPermissionInfoManager permissionInfoManager;

    private FolderManager()
    {}

    protected override FolderCollection GetCollectionValue(Library parent)
      => parent.folders;

    protected override void SetCollectionValue(Library parent, FolderCollection value)
      => parent.folders = value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FolderPermissionInfoManager PermissionInfo => GetSubManager(ref permissionInfoManager);
  }

  /// <summary>
  /// Holds the permission info of one folder.
  /// </summary>
  internal sealed class FolderPermissionInfoManager : BOParentContentManager<Folder, FolderPermissionInfo, FolderPermissionInfoData>
  {
    protected override ref FolderPermissionInfo GetItemRef(Folder parent) => ref parent.permissionInfo;

    protected override void InitializeItem(FolderPermissionInfo target, Folder parent)
    {
      target.Initialize(parent);
    }

    /// <summary>
    /// Data is optional; on failure the folder's slot is reset to null before the exception is
    /// rethrown.
    /// </summary>
    internal void InitializeContent(Folder parent, FolderPermissionInfoData data)
    {
      var target = parent.permissionInfo = VALNOTEC.Core.DefaultFactory<FolderPermissionInfo>.CreateInstance();
      try { target.Initialize(parent, data); }
      catch { parent.permissionInfo = null; throw; }
    }
  }
}
