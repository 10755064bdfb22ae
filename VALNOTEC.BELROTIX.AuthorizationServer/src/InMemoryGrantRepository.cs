/*
 * Keeps grants in a process-local ConcurrentDictionary keyed by grant key and implements the same
 * repository contract as the database version, without persistence. Every method does its work
 * synchronously and returns a task that is already complete. Matching compares the grant's own
 * properties with exact string equality and does not deserialize Data.
 */
using IdentityServer4.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class InMemoryGrantRepository : IGrantRepository
    {
        private readonly ConcurrentDictionary<string, PersistedGrant> repository = new ConcurrentDictionary<string, PersistedGrant>();

        public Task Add(PersistedGrant grant)
        {
            // Indexer assignment replaces an existing grant with the same key instead of throwing.
            repository[grant.Key] = grant;
            return Task.CompletedTask;
        }

        public Task<PersistedGrant> FindByKey(string key)
        {
            if (repository.TryGetValue(key, out var value))
            {
                return Task.FromResult(value);
            }

            return Task.FromResult((PersistedGrant)null);
        }

        public Task<PersistedGrant> FindByExistingAsync(string user, string session)
        {
            // This always returns null, so when this repository is used, ReferenceTokenStore never
            // finds an existing session grant and always stores a new item.
            return Task.FromResult((PersistedGrant)null);
        }

        public Task<IEnumerable<PersistedGrant>> GetAll()
        {
            return Task.FromResult(repository.Values.AsEnumerable());
        }

        public Task<IEnumerable<PersistedGrant>> GetAll(string subjectId)
        {
            return Task.FromResult(repository.Values.Where(i => i.SubjectId == subjectId));
        }

        public Task<int> GetCount()
        {
            return Task.FromResult( repository.Count );
        }

        public Task<bool> Remove(PersistedGrant grant)
        {
            // TryRemove returns false when the key is absent, which PersistedGrantStore uses to
            // skip its removal event.
            return Task.FromResult(repository.TryRemove(grant.Key, out var item));
        }

        public Task Remove(string subjectId, string clientId)
        {
            // The query is lazy and enumerates Values while keys are removed, which
            // ConcurrentDictionary allows.
            var keys = repository.Values.Where(i => i.ClientId == clientId && i.SubjectId == subjectId).Select(i => i.Key);
            foreach (var key in keys)
            {
                repository.TryRemove(key, out var item);
            }

            return Task.CompletedTask;
        }

        public Task Remove(string subjectId, string clientId, string type)
        {
            var keys = repository.Values.Where(i => i.ClientId == clientId && i.SubjectId == subjectId && i.Type == type).Select(i => i.Key);
            foreach (var key in keys)
            {
                repository.TryRemove(key, out var item);
            }

            return Task.CompletedTask;
        }
    }
}
