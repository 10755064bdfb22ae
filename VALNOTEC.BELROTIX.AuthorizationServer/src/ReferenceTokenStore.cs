/*
 * Stores reference tokens as persisted grants whose handles are computed from the token's subject
 * and session rather than generated. The same user session therefore always yields the same
 * handle. Before storing, it asks the grant store for an unexpired grant with that user and
 * session and, if one exists, returns the computed handle without writing anything. Keys are
 * hashed by ReferenceTokenHashGenerator with this store's grant type, the same hashing
 * SessionService uses to find the grant again.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class ReferenceTokenStore : DefaultGrantStore<Token>, IReferenceTokenStore
    {
        private readonly IEstimatorPersistedGrantStore store;

        /// <summary>
        /// This string is mixed into every handle hash in GenerateEstimatorHandler, so changing it
        /// changes all handles computed afterwards.
        /// </summary>
        private readonly string secret = "REPLACE_WITH_HANDLE_SECRET";

        public ReferenceTokenStore(IEstimatorPersistedGrantStore store, IPersistentGrantSerializer serializer, IHandleGenerationService handleGenerationService, ILogger<ReferenceTokenStore> logger)
            : base(IdentityServer4.IdentityServerConstants.PersistedGrantTypes.ReferenceToken, store, serializer, handleGenerationService, logger)
        {
            this.store = store;
        }

        protected override string GetHashedKey(string value)
        {
            return ReferenceTokenHashGenerator.GetHashedKey(value , this.GrantType );
        }

        public async Task<string> StoreReferenceTokenAsync(Token token)
        {
            // The cast throws InvalidCastException if the token is not an ExtendedToken.
            var extendedToken = (ExtendedToken)token;
            var grant = await store.GetByExistingAsync(extendedToken.SubjectId, extendedToken.SessionId);
            if (grant != null)
            {
                // Because the handle depends only on subject, secret and session, this gives the
                // same handle the earlier CreateItemAsync call returned for this session.
                return GenerateEstimatorHandler(extendedToken);
            }

            var handle = await this.CreateItemAsync(
                token,
                token.ClientId,
                token.SubjectId,
                token.CreationTime,
                token.Lifetime);

            return handle;
        }

        public Task<Token> GetReferenceTokenAsync(string handle)
        {
            return this.GetItemAsync(handle);
        }

        public Task RemoveReferenceTokenAsync(string handle)
        {
            return this.RemoveItemAsync(handle);
        }

        public Task RemoveReferenceTokensAsync(string subjectId, string clientId)
        {
            return this.RemoveAllAsync(subjectId, clientId);
        }

        /// <summary>
        /// The handle comes from the subject and session, and expiration is created plus lifetime
        /// seconds; for example, a lifetime of 3600 expires one hour after created.
        /// </summary>
        protected override async Task<string> CreateItemAsync(Token item, string clientId, string subjectId, DateTime created, int lifetime)
        {
            var handle = GenerateEstimatorHandler((ExtendedToken)item);

            await this.StoreItemAsync(
                handle,
                item,
                clientId,
                subjectId,
                created,
                created.AddSeconds(lifetime));

            return handle;
        }

        private string GenerateEstimatorHandler(ExtendedToken token)
        {
            // SHA-256 of the subject id, the secret string and the session id, joined with no
            // separators.
            return (token.SubjectId + secret + token.SessionId).Sha256();
        }

    }
}
