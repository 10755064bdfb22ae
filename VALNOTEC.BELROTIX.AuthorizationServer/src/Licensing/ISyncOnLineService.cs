using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to validate the license by online.
    /// </summary>
    public interface ISyncOnLineService
    {
        /// <summary>
        /// Performs a validation call to the licensng service if the validation is invalid.
        /// If the validation call doesn’t work, the current and valid entity is keep instead.
        /// </summary>
        Task SyncAsync();
    }
}
