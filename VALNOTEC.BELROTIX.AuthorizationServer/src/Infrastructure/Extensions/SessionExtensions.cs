using System.Collections.Generic;
using System.Security.Claims;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure.Extensions
{
    /// <summary>
    /// The session of a login travels as the claim "grantsession".
    /// </summary>
    public static class SessionExtensions
    {
        public static string GetSession(this ClaimsPrincipal principal)
        {
            return principal?.FindFirst(CustomClaims.SessionId)?.Value;
        }

        public static void AddSessionClaim(this ISessionService sessionService, List<Claim> claims)
        {
            claims.Add(new Claim(CustomClaims.SessionId, sessionService.CreateSession()));
        }
    }
}
