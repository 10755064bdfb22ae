/*
 * Extends the IdentityServer4 persisted grant store with a lookup of one grant by user and
 * session.
 */
using IdentityServer4.Models;
using IdentityServer4.Stores;
using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public interface IEstimatorPersistedGrantStore: IPersistedGrantStore
    {
        Task<PersistedGrant> GetByExistingAsync(string userId, string sessionId);
    }
}
