using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    /// <summary>
    /// A missing user counts as not enabled.
    /// </summary>
    public static class UserUtils
    {
        public static bool IsEnabled(UserData user)
        {
            return user != null && !user.Disabled;
        }

        public static bool IsEnabled(User user)
        {
            return user != null && !user.IsDisabled;
        }
    }
}
