using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Services
{
    /// <summary>
    /// Storage for the single activation and the single registration entity. The get and delete
    /// methods take no key, so each record is treated as the one current entry; create and update
    /// take the full entity. GetDBInfo is synchronous, unlike the other members, and returns
    /// database information.
    /// </summary>
    public interface ILicensingRepository
    {
        #region Activation
        /// <summary>
        /// Returns an activation entity
        /// </summary>
        Task<Activation> GetActivationAsync();

        /// <summary>
        /// Create a new activation entity  
        /// </summary>
        Task CreateActivation(Activation activation);

        /// <summary>
        /// Update an activation entity 
        /// </summary>
        Task UpdateActivation(Activation activation);

        /// <summary>
        /// Remove an activation entity 
        /// </summary>
        Task DeleteActivation();
        #endregion

        #region Registration
        /// <summary>
        /// Returns an registration entity
        /// </summary>
        Task<Registration> GetRegistrationAsync();

        /// <summary>
        /// Create a new registration entity  
        /// </summary>
        Task CreateRegistration(Registration registration);

        /// <summary>
        /// Update an registration entity 
        /// </summary>
        Task UpdateRegistration(Registration registration);

        /// <summary>
        /// Remove an registration entity 
        /// </summary>
        Task DeleteRegistration();
        #endregion

        DBInfo GetDBInfo();
    }
}
