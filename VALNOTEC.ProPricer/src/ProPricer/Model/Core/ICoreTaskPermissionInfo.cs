/*
 * Internal task permission contract: GetApplicablePermissions returns the applicable permission
 * set, and GetDefaultPermissions returns the default set for a given user.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreTaskPermissionInfo : ITaskPermissionInfo, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent
    {
        PermissionSet GetApplicablePermissions();
        PermissionSet GetDefaultPermissions(User user);
    }
}
