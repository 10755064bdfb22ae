using VALNOTEC.Core;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal permission info that exposes its data buffer and supports defaults and change
    /// notification.
    /// </summary>
    internal interface ICorePermissionInfo : IPermissionInfo, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, ISupportDefaults, INotifyChanged
    {
        PermissionInfoDataBuffer DataBuffer { get; }
    }
}
