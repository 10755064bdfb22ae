using System.Net.Http;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to validate the license by offline.
    /// </summary>
    public interface ISyncByCodeService
    {
        /// <summary>
        /// Performs a validation call to the licensng service if the validation is invalid.
        /// If the validation call doesn’t work, the current and valid entity is keep instead.
        /// </summary>
        Task SyncAsync(string response);
    }
}
