using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    /// <summary>
    /// Service to manage licensing
    /// </summary>
    public interface ILicensingService
    {
        /// <summary>
        /// Returns the license needed for the access control
        /// </summary>
        /// <returns>Generated licensing domain</returns>
        Task<LicensingDTO> GetAsync ();


        /// <summary>
        /// Returns the total number of licensed seats. ValidateProductKey checks a product key and
        /// returns the resulting licensing data.
        /// </summary>
        Task<int> GetTotalSeatsAsync();

        Task<LicensingDTO> ValidateProductKey(string  key);
    }
}
