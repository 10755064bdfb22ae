using System.Net.Http;
using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage online activation
    /// </summary>
    public interface IActivateOnLineService
    {
        /// <summary>
        /// Create o update an activation using the cloud service
        /// </summary>
        /// <param name="key">The product key</param>
        Task ActivateOnLineAsync(string key);
    }
}
