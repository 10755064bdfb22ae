using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Issues access tokens that carry the caller's address, user agent and login session, as
    /// the reference token store and the active sessions list read them.
    /// </summary>
    public class TokenService : DefaultTokenService
    {
        public TokenService(
            IClaimsService claimsProvider,
            IReferenceTokenStore referenceTokenStore,
            ITokenCreationService creationService,
            IHttpContextAccessor contextAccessor,
            ISystemClock clock,
            IKeyMaterialService keyMaterialService,
            ILogger<DefaultTokenService> logger)
            : base(claimsProvider, referenceTokenStore, creationService, contextAccessor, clock, keyMaterialService, logger)
        {
        }

        public override async Task<Token> CreateAccessTokenAsync(TokenCreationRequest request)
        {
            var token = await base.CreateAccessTokenAsync(request);
            var httpContext = Context.HttpContext;

            return new ExtendedToken(token.Type)
            {
                Audiences = token.Audiences,
                Issuer = token.Issuer,
                CreationTime = token.CreationTime,
                Lifetime = token.Lifetime,
                Claims = token.Claims,
                ClientId = token.ClientId,
                AccessTokenType = token.AccessTokenType,
                Version = token.Version,
                RemoteIPAddress = httpContext?.Connection.RemoteIpAddress?.ToString(),
                UserAgent = httpContext?.Request.Headers["User-Agent"].ToString(),
                SessionId = request.Subject?.FindFirst(CustomClaims.SessionId)?.Value
            };
        }
    }
}
