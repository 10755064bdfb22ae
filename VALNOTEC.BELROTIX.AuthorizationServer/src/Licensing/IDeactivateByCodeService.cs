using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage offline deactivation
    /// </summary>
    public interface IDeactivateByCodeService
    {
        /// <summary>
        /// Create or update an deactivation
        /// </summary>
        /// <returns>The request code needed for offline deactivation</returns>
        Task<string> DeactivateAsync();
    }
}
