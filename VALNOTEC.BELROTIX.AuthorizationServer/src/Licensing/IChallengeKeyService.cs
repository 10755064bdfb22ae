using System.Net.Http;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage the challenge key needed for offline activation
    /// </summary>
    public interface IChallengeKeyService
    {
        /// <summary>
        /// Returns the challenge key for the specified product key
        /// </summary>
        /// <param name="key">The product key</param>
        /// <param name="processType">Tpe of process in the current instance</param>
        /// <param name="needsToActivate">The activation flag</param>
        /// <returns>The challenge key if the activation hasn't processed yet, null if the activation finished correctly</returns>
        Task<string> CreateAsync (string key, string processType, bool needsToActivate);
    }
}
