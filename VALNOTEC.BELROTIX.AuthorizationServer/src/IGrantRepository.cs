using IdentityServer4.Models;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Grant repository service interface to manage all IS4 actions
    /// </summary>
    public interface IGrantRepository
    {
        /// <summary>
        /// Add grant
        /// </summary>
        Task Add(PersistedGrant grant);

        /// <summary>
        /// Find grant by key
        /// </summary>
        Task<PersistedGrant> FindByKey(string key);

        /// <summary>
        /// Find grant by subject id and session id
        /// </summary>
        /// <param name="user">subject id</param>
        /// <param name="session">session id</param>
        Task<PersistedGrant> FindByExistingAsync(string user, string session);

        /// <summary>
        /// Get all grants
        /// </summary>
        Task<IEnumerable<PersistedGrant>> GetAll();

        /// <summary>
        /// Get all grants by subject id
        /// </summary>
        Task<IEnumerable<PersistedGrant>> GetAll(string subjectId);

        /// <summary>
        /// Remove grant by Grant object
        /// </summary>
        Task<bool> Remove(PersistedGrant grant);

        /// <summary>
        /// Remove grant by subject id and client id
        /// </summary>
        Task Remove(string subjectId, string clientId);

        /// <summary>
        /// Remove grant by subject id, client id and type
        /// </summary>
        Task Remove(string subjectId, string clientId, string type);

        /// <summary>
        /// Get grant count
        /// </summary>
        Task<int> GetCount();
    }
}
