using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal task permission info.
    /// </summary>
    internal interface ICoreTaskPermissionInfo : ITaskPermissionInfo, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent
    {
        /// <summary>
        /// The applicable permissions and the per-user defaults are kept separate, and the defaults
        /// depend on the user passed in.
        /// </summary>
        PermissionSet GetApplicablePermissions();
        PermissionSet GetDefaultPermissions(User user);
    }
}
