using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Service to manage JWT token validations
    /// </summary>
    public interface ITokenValidationService
    {
        /// <summary>
        /// Returns true only when the given token passes validation.
        /// </summary>
        Task<bool> Validate(string token);
    }
}
