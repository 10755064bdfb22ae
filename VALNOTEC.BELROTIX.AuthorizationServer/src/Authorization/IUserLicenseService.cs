using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    /// <summary>
    /// Service to manage user authorization
    /// </summary>
    public interface IUserLicenseService
    {
        /// <summary>
        /// Validates if the user has license active and valid
        /// </summary>
        Task<UserLicenseValidationResult> CanLogin();
    }
}
