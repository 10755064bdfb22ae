/*
 * Finds the session id for the current request and creates new session ids. A "grantsession" claim
 * on the current user is used when present. Otherwise the current reference token handle is hashed
 * to its grant key, the grant is loaded, and its data is deserialized as an ExtendedToken to read
 * SessionId. If any step finds nothing, the result is null.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class SessionService : ISessionService
    {
        private readonly IHttpContextAccessor contextAccesor;
        private readonly ITokenHandlerService tokenHandlerService;
        private readonly IGrantRepository grantRepository;
        private readonly IPersistentGrantSerializer serializer;

        public SessionService(IHttpContextAccessor contextAccesor, ITokenHandlerService tokenHandlerService, IGrantRepository grantRepository, IPersistentGrantSerializer serializer)
        {
            this.contextAccesor = contextAccesor;
            this.tokenHandlerService = tokenHandlerService;
            this.grantRepository = grantRepository;
            this.serializer = serializer;
        }

        public async Task<string> GetCurrentSession()
        {
            var sessionClaim = contextAccesor.HttpContext.User.FindFirst("grantsession");
            if (sessionClaim != null) return sessionClaim.Value;

            var referenceToken = tokenHandlerService.GetCurrentHanlder();
            if (referenceToken == null) return null;

            // This must produce the same key as ReferenceTokenStore's GetHashedKey with its grant
            // type, or the stored grant will not be found.
            var referenceTokenHashKey = ReferenceTokenHashGenerator.GetHashedKey(referenceToken, "reference_token");

            var grant = await grantRepository.FindByKey(referenceTokenHashKey);
            if (grant == null) return null;

            var token = serializer.Deserialize<ExtendedToken>(grant.Data);
            return token.SessionId;
        }
  
        public string CreateSession()
        {
            // A new random Guid in its default hyphenated string form.
            return Guid.NewGuid().ToString();
        }        
    }
}
