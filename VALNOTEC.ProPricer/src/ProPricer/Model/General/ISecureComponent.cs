using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides secure component behavior.
    /// </summary>
    public interface ISecureComponent
    {
        /// <summary>
        /// Gets current logged in user permissions.
        /// </summary>
        /// <returns>The combination of member-types identifying the user permissions.</returns>
        PermissionSet GetPermissions();
    }
}
