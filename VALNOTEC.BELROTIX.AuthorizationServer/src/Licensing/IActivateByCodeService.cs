using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage offline activation
    /// </summary>
    public interface IActivateByCodeService
    {
        /// <summary>
        /// Create or update an activation using the response code provided
        /// </summary>
        /// <param name="key">The product key</param>
        /// <param name="responseCode">The response code</param>
        Task ActivateByCodeAsync (string key, string responseCode);
    }
}
