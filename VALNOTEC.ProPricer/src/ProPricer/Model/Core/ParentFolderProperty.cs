/*
 * Describes the parent-folder reference of folder items through one shared descriptor instance.
 * Reads and writes go straight to the item's IFolderItemDataBuffer. A new parent must match the
 * item's ParentFolderType category. When the item is itself a folder, the new parent must not be
 * one of its descendants. The caller must also hold add permission on the new parent, and the
 * checks run in that order.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
  #region ParentFolderProperty

  public sealed class ParentFolderProperty :
      BOReferencePropertyDescriptor<IFolderItem, Folder> {
    internal ParentFolderProperty() : base(PropertyIds.ParentFolder) { }
    private static ParentFolderProperty sharedDescriptor =
        new ParentFolderProperty();
    public static ParentFolderProperty GetDescriptor() =>
        sharedDescriptor;
    protected override BOPropertyAttribute<bool> CoreIsReadOnly(
        IComponentContext context) => BOPropertyAttribute.Dynamic(false);
    /// <summary>
    /// A proposal attached to a project cannot be moved between folders; any other item stays
    /// editable. The context overload marks the flag as dynamic and leaves the decision to this
    /// overload.
    /// </summary>
    protected override bool CoreIsReadOnly(IFolderItem component) =>
        component is Proposal && ((Proposal)component).ParentProject != null;
    private static IFolderItemDataBuffer GetDataBuffer(
        IFolderItem component) => (IFolderItemDataBuffer)component.Component.DataBuffer;
    protected override BOPropertyValue<Folder> CoreGetValue(
        IFolderItem component) => GetDataBuffer(component).ParentFolder;
    protected override void EnsureValidValue(IFolderItem component,
        BOPropertyValue<Folder> value) {
      base.EnsureValidValue(component, value);
      Folder newFolder = value.Value;
      // A null value means no parent folder, so no category, cycle or permission checks run.
      if (newFolder == null) { return; }
      if (newFolder.Category != component.ParentFolderType) { throw BOPropertyExceptions.InvalidValue(component, this, newFolder, BOPropertyExceptionMessage.Folder_IncorrectCategory, false); }
      // Moving a folder into its own descendant would form a cycle, for example folder A into
      // A/B/C.
      if (component is Folder && newFolder.IsChildOf((Folder)component)) { throw BOPropertyExceptions.InvalidValue(component, this, newFolder, BOPropertyExceptionMessage.CircularReference_FolderParent, false); }
      // Permission is demanded only after the category and cycle checks have passed.
      newFolder.DemandModifyPermission(PermissionSet.Add);
    }
    protected override IComponentContext GetPropertyContext(IFolderItem component) => component.ComponentContext;
    protected override void CoreSetValue(IFolderItem component, BOPropertyValue<Folder> value) => GetDataBuffer(component).ParentFolder = value.Value;
    protected override TextEntry CoreGetMessage_SelfReference() => BOPropertyExceptionMessage.CircularReference_FolderParent;
  }
  #endregion
}
