/*
 * Adapts the grant repository to IdentityServer's persisted grant store contract and adds a lookup
 * by user and session. Storing a grant raises a PersistedGrantAddedEvent through the event
 * invoker, and removing one by key raises a PersistedGrantRemovedEvent, each after the repository
 * call has completed. The bulk removals raise no events, and the lookups pass straight through to
 * the repository.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class PersistedGrantStore : IEstimatorPersistedGrantStore
    {
        private readonly IEventHandlerInvoker events;
        private readonly IGrantRepository repository;

        public PersistedGrantStore(IGrantRepository repository, IEventHandlerInvoker events)
        {
            this.repository = repository;
            this.events = events;
        }

        public async Task StoreAsync(PersistedGrant grant)
        {
            await repository.Add(grant);
            // The event is raised only after Add returns; if Add throws, no event is raised.
            await events.Raise(new PersistedGrantAddedEvent(grant));
        }

        public async Task<PersistedGrant> GetAsync(string key)
        {
            return await repository.FindByKey(key);
        }

        public async Task<PersistedGrant> GetByExistingAsync(string user, string session)
        {
            return await repository.FindByExistingAsync(user, session);
        }

        public async Task<IEnumerable<PersistedGrant>> GetAllAsync(string subjectId)
        {
            return await repository.GetAll(subjectId);
        }

        public async Task RemoveAsync(string key)
        {
            // The grant is loaded first so the event can carry it in full. An unknown key does
            // nothing, and the event fires only when the repository reports that a row was
            // actually removed.
            var grant = await GetAsync(key);
            if (grant == null) return;

            var removed = await repository.Remove(grant);
            if (removed)
            {
                await events.Raise(new PersistedGrantRemovedEvent(grant));
            }
        }

        public async Task RemoveAllAsync(string subjectId, string clientId)
        {
            // No per-grant removal events are raised for grants removed this way.
            await repository.Remove(subjectId, clientId);
        }

        public async Task RemoveAllAsync(string subjectId, string clientId, string type)
        {
            await repository.Remove(subjectId, clientId, type);
        }

        public async Task<IEnumerable<PersistedGrant>> GetAllAsync()
        {
            return await repository.GetAll();
        }
    }

}
