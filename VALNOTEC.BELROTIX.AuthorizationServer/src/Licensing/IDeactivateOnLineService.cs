using System.Net.Http;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage online deactivation
    /// </summary>
    public interface IDeactivateOnLineService
    {
        /// <summary>
        /// Execute online deactivation
        /// </summary>
        Task DeactivateAsync();
    }
}
