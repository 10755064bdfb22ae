using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public static class SecurityRoleUtils
    {
        /// <summary>
        /// A role without an entry for the feature has no permission on it.
        /// </summary>
        public static bool HasPermission(RolePermissionInfo info, PermissionSet permission)
        {
            return info != null && info.Contains(permission);
        }
    }
}
