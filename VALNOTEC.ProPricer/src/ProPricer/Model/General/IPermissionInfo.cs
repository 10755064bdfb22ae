/*
 * Combines editing, defaults and change notification, redeclaring Type as PermissionInfoType.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IPermissionInfo : ICoreEditableObject, ISupportDefaults, INotifyChanged {
        new PermissionInfoType Type { get; }
    }
}
