/*
 * Web API controller for the active-sessions feature: it lists unexpired persisted grants as
 * session DTOs and revokes grants by key. Each action first checks access through the
 * FeatureController base and throws EstimatorUnauthorizeException, or NotEnoughRightsException for
 * a revoke without delete rights. Revocation removes grants straight from the persisted grant
 * store but refuses the grant whose session id matches the caller's own, which it finds by
 * deserializing the grant data as an ExtendedToken. Refusals render the Index view with a
 * model-level error over a grants view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure.Extensions;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.AuthorizationServer.SessionManagement
{
    [SecurityHeaders]
    public sealed class SessionsController : FeatureController
    {
        private readonly GrantsViewModelService modelBuilder;
        private readonly IPersistedGrantStore grantStore;
        private readonly IPersistentGrantSerializer serializer;

        public SessionsController(GrantsViewModelService modelBuilder,
                                  IPersistedGrantStore grantStore,
                                  IUserAccessControlService accessControl,
                                  AuthorizationServerOptions options,
                                  HostingInfoService hostingInfo,
                                  IAntiforgery antiforgery,
                                  IAuthenticationService authenticationService,
                                  IPersistentGrantSerializer serializer,
                                  ILogger<SessionsController> logger,
                                  ITokenValidationService tokenValidationService) :
            base(accessControl, 
                options, 
                hostingInfo, 
                antiforgery, 
                authenticationService, 
                logger, 
                tokenValidationService)
        {
            this.modelBuilder = modelBuilder;
            this.grantStore = grantStore;
            this.serializer = serializer;
        }

        [HttpGet]
        public async Task<IEnumerable<ActiveSessionDTO>> GetActiveSessions()
        {
            // A failed check throws rather than returning AccessDenied, so the caller gets
            // whatever response the exception produces.
            bool allowed = await Authorize();
            if (!allowed) { throw new EstimatorUnauthorizeException(); }

            return await this.GetIndexList();
        }

        private async Task<IEnumerable<ActiveSessionDTO>> GetIndexList()
        {
            // The DTO list is built on every request.
            var response = await this.modelBuilder.BuildGrantsActiveSessionDTO();

            return response
                .Where(g => g.ExpiresOn.UtcDateTime > DateTime.UtcNow);
        }

        [HttpPost]
        public async Task<object> Revoke([FromBody] RevokeActiveSessions command)
        {
            // A null body throws before any authorization check.
            if (command == null) { throw new ArgumentNullException(nameof(command)); }

            bool allowed = await Authorize();
            if (!allowed)
            {
                throw new EstimatorUnauthorizeException();
            }

            bool canDelete = await CanDelete();
            if (!canDelete)
            {
                throw new NotEnoughRightsException();
            }
                string[] keys = command.ActiveSessions;
                bool isCurrentSession = false;

            var successList = new List<string>();
            var failedList = new List<string>();
            var notFoundList = new List<string>();

            // An empty key list gets the same own-access message as a refused current session.
            if(keys.Length >0 )
            {
                foreach (string key in command.ActiveSessions)
                {
                    // Once the caller's own session has been found, later keys skip this check and
                    // are removed; for example, keys A (own), B give failed [A] and success [B].
                    if (!isCurrentSession && await IsGrantSameSession(key))
                    {
                        isCurrentSession = true;
                        failedList.Add(key);        
                    }
                    else
                    {
                        // Removal is not reverted when the loop later hits the caller's session,
                        // so keys before and after it stay revoked even though an error is
                        // returned.
                        await this.grantStore.RemoveAsync(key);
                        logger.LogInformation("Access revoked to token: {0}", key);
                        successList.Add(key);
                    }
                }

                // When the caller's own session was among the keys, the response is the error
                // view, not the success/failed lists.
                if(isCurrentSession)
                {
                    return await ModelError("Sorry, you are unable to revoke your own access.");
                }              

            }else
            {
                return await ModelError("Sorry, you are unable to revoke your own access.");
            }            

            // Anonymous object serialized with the keys grouped by outcome.
            return new {success = successList.ToArray(), failed = failedList.ToArray(), notFound = notFoundList.ToArray() };
        }

        private async Task<bool> IsGrantSameSession(string key)
        {
            // A key with no stored grant counts as not the current session, so Revoke goes on to
            // remove it.
            PersistedGrant grant = await this.grantStore.GetAsync(key);
            if (grant == null) { return false; }

            // Callers without a session claim never match, so all their keys are removed.
            string sessionId = User.GetSession();
            if (sessionId == null) { return false; }

            ExtendedToken token = this.serializer.Deserialize<ExtendedToken>(grant.Data);

            // Ordinal string comparison between the caller's session id and the id stored in the
            // token.
            return sessionId == token.SessionId;
        }

        protected override async Task<IActionResult> AccessDenied()
        {
            // An empty ActiveSessionsDTO is passed so ModelError skips building the grants model.
            return await ModelError(
                "Sorry, your role needs permission to use that feature.", new ActiveSessionsDTO());
        }

        protected override async Task<IActionResult> DeleteDenied()
        {
            return await ModelError(
                "Sorry, your role needs permission to use that feature.");
        }

        private async Task<IActionResult> ModelError(string error, ActiveSessionsDTO viewModel = null)
        {
            // Builds the full grants view model only when the caller passes none.
            viewModel = viewModel ?? await this.modelBuilder.BuildGrantsViewModel();
            // The empty key makes this a model-level error rather than one tied to a property.
            ModelState.AddModelError("", error);

            return View("Index", viewModel);
        }

        /// <summary>
        /// Enum name text, here "ActiveSessions".
        /// </summary>
        protected override string FeatureName => FeatureId.ActiveSessions.ToString();
    }
}
