/*
 * Implements ICoreTaskPermissionInfo explicitly by forwarding to the type's static
 * ApplicablePermissions set and to the subclass's GetDefaultPermissions.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    partial class TaskPermissionInfo<TParent, TObject>
    {
        #region ICoreTaskPermissionInfo

        PermissionSet ICoreTaskPermissionInfo.GetApplicablePermissions()
        {
            return ApplicablePermissions;
        }

        PermissionSet ICoreTaskPermissionInfo.GetDefaultPermissions(User user)
        {
            return GetDefaultPermissions(user);
        }

        #endregion // ICoreTaskPermissionInfo
    }
}
