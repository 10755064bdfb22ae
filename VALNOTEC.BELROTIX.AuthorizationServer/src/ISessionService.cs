using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Service to manage session creation and data retrieval
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Create new session
        /// </summary>
        string CreateSession();

        /// <summary>
        /// Get current session
        /// </summary>
        Task<string> GetCurrentSession();
    }
}
