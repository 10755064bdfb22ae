/*
 * Supplies IdentityServer with a user's profile claims and active state. It parses the subject id
 * claim as a Guid and loads the user through the user service. Both GetProfileDataAsync and
 * IsActiveAsync throw when the subject id is missing or is not a Guid.
 */
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public sealed class ProfileService : IdentityServer4.Services.IProfileService
    {
        private readonly IUserService userService;
        private readonly ILogger logger;

        public ProfileService(IUserService userService, ILogger<DefaultProfileService> logger)
        {
            this.userService = userService;
            this.logger = logger;
        }

        public async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            context.LogProfileRequest(logger);

            var userId = GetUserId(context.Subject);
            var user = await userService.GetUser(userId);

            // issue the claims for the user
            var claims = userService.GetUserClaims(user);
            // AddRequestedClaims keeps only the claims whose types appear in the context's
            // requested claim types.
            context.AddRequestedClaims(claims);

            context.LogIssuedClaims(logger);
        }

        public async Task IsActiveAsync(IsActiveContext context)
        {
            logger.LogDebug("IsActive called from: {caller}", context.Caller);
            var userId = GetUserId(context.Subject);

            var user = await userService.GetUser(userId);
            // A user who is not found, or one who is disabled, is reported as not active.
            context.IsActive = (user != null && !user.Disabled);
        }
      
        /// <summary>
        /// Returns false with Guid.Empty when the subject id claim has no value; otherwise it
        /// returns the result of Guid.TryParse, so "abc" gives false.
        /// </summary>
        private bool TryParseUserId(ClaimsPrincipal subject, out Guid userId)
        {
            var claim = subject.GetSubjectId();
            if (!claim.HasValue())
            {
                userId = Guid.Empty;
                return false;
            }

            return Guid.TryParse(claim, out userId);
        }

        /// <summary>
        /// The Guid.Empty start value is always overwritten by the out argument. A failed parse
        /// throws here instead of returning an empty id.
        /// </summary>
        private Guid GetUserId(ClaimsPrincipal subject)
        {
            var userId = Guid.Empty;
            if (TryParseUserId(subject, out userId))
            {
                return userId;
            }

            throw new Exception("Cannot get userId from subjectId.");
        }        
    }
}
