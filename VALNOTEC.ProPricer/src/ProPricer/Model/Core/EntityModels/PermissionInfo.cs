/*
 * Represents a permission entry as a business entity whose working state lives in a
 * PermissionInfoDataBuffer, alongside an edit context typed to the same buffer. Content moves from
 * a PermissionInfoData into the buffer through UpdateContent and back out through PushContent.
 * RestoreDefaults and UpdateModificationFlags both act on that one buffer. UpdateModificationFlags
 * judges it against the original buffer held by the edit context. Subclasses supply only the
 * permission type.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
  /// <summary>
  /// Permission entry with no parent collection and no validation rules; all changes count under
  /// both master and detail flags.
  /// </summary>
  [BODescriptorType(typeof(Descriptor))]
  [BMRedirectParent]
  public abstract class PermissionInfo
    : BusinessEntity<PermissionInfoData>,
      ICorePermissionInfo, IParentContent
  {
    /// <summary>
    /// Stays null until SetDataBuffer stores a value, so every member that reads it depends on that
    /// call having happened first.
    /// </summary>
    internal PermissionInfoDataBuffer dataBuffer = null!;
    internal BOEditContext<PermissionInfoDataBuffer> editContext = null!;

    internal PermissionInfo()
    {
    }
    
    public Null ParentCollection => null;

    protected sealed override CoreCollection? GetParentCollection() => null;

    protected abstract PermissionInfoType GetPermissionInfoType();

    internal sealed override CoreDataFlags SupportedDataFlags => DataFlags.All;

    protected sealed override BOValidationRule[] GetValidationRules() => Array<BOValidationRule>.Empty;

    internal PermissionInfoDataBuffer DataBuffer => dataBuffer;

    protected override BODataBuffer CreateDataBuffer() => new PermissionInfoDataBuffer();

    protected sealed override BODataBuffer GetDataBuffer() => dataBuffer;

    /// <summary>
    /// The cast throws InvalidCastException if any buffer type other than PermissionInfoDataBuffer
    /// is passed.
    /// </summary>
    protected sealed override void SetDataBuffer(BODataBuffer value) => dataBuffer = (PermissionInfoDataBuffer) value;

    internal BOEditContext<PermissionInfoDataBuffer> EditContext => editContext;

    protected sealed override BOEditContext CreateEditContext() => new BOEditContext<PermissionInfoDataBuffer>();

    protected sealed override BOEditContext GetEditContext() => editContext;

    /// <summary>
    /// Unlike SetDataBuffer, this is not sealed, so subclasses may override how the edit context is
    /// stored.
    /// </summary>
    protected override void SetEditContext(BOEditContext value) => editContext = (BOEditContext<PermissionInfoDataBuffer>) value;

    /// <summary>
    /// Requires an active edit; change notification fires only when the reset actually altered the
    /// buffer.
    /// </summary>
    public void RestoreDefaults()
    {
      // The using declaration keeps the scope open until the method returns, so the edit check and
      // the reset run inside it.
      using var scope = Extensions.OpenSynchronizationScope(this);

      EnsureIsEditing();

      if(dataBuffer.Reset())
      {
        ContentChanged();
      }
    }

    protected sealed override void OnInitializeNew() {}

    protected sealed override void UpdateContent(PermissionInfoData source) => dataBuffer.UpdateContent(source);

    protected sealed override void PushContent(PermissionInfoData target) => dataBuffer.PushContent(target);

    /// <summary>
    /// Modified means the buffer differs from the buffer captured when editing started.
    /// </summary>
    protected sealed override void UpdateModificationFlags()
    {
      // Both master and detail flags get the same result. For example, an unchanged buffer passes
      // false and clears them.
      editContext.SetModificationFlags(DataFlags.All, !dataBuffer.Equals(editContext.OriginalDataBuffer));
    }

    public event EventHandler? Changed;

    protected override void OnChanged()
    {
      base.OnChanged();

      // Raised after the base change handling so subscribers see the updated state.
      Changed?.SafeInvoke(this);
    }

    /// <summary>
    /// Explicit implementation, so the type is reachable only through the IPermissionInfo
    /// interface.
    /// </summary>
    PermissionInfoType IPermissionInfo.Type => GetPermissionInfoType();
    PermissionInfoDataBuffer ICorePermissionInfo.DataBuffer => dataBuffer;

    internal new abstract class DataFlags : BusinessEntity.DataFlags
    {
      /// <summary>
      /// Maps to Detail alone, whereas this class reports and sets All.
      /// </summary>
      internal const CoreDataFlags Permissions = CoreDataFlags.Detail;
      internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

      protected DataFlags()
      {}
    }

    private new sealed class Descriptor : BODescriptor
    {
    }
  }
}
