/*
 * Internal permission info contract that exposes its PermissionInfoDataBuffer as read-only, on top
 * of defaults support and change notification.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICorePermissionInfo : IPermissionInfo, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, ISupportDefaults, INotifyChanged
    {
        PermissionInfoDataBuffer DataBuffer { get; }
    }
}
