using System;
using IdentityModel;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Encrypt;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    /// <summary>
    /// Security tokens are given to the signed-in user's sessions page so that it can subscribe
    /// to live data: the encrypted user, session and resource, after the token signature.
    /// </summary>
    public class SecurityTokenService : ISecurityTokenCreationService, ISecurityTokenValidationService
    {
        private readonly IHttpContextAccessor contextAccessor;
        private readonly ISessionService sessionService;
        private readonly ITokenHandlerService tokenHandlerService;
        private readonly IUserAccessControlService accessControl;

        public SecurityTokenService(IHttpContextAccessor contextAccessor, ISessionService sessionService, ITokenHandlerService tokenHandlerService, IUserAccessControlService accessControl)
        {
            this.contextAccessor = contextAccessor;
            this.sessionService = sessionService;
            this.tokenHandlerService = tokenHandlerService;
            this.accessControl = accessControl;
        }

        public string CreateToken()
        {
            var user = contextAccessor.HttpContext?.User;
            var handler = tokenHandlerService.GetCurrentHanlder();
            var token = new SecurityToken
            {
                // A caller with a reference token rather than the sign-in cookie owns the token
                // through its grant.
                UserId = user?.FindFirst(JwtClaimTypes.Subject)?.Value ?? (handler == null ? null : accessControl.GetUserByHandler(handler).Result.ToString()),
                Session = sessionService.GetCurrentSession().Result,
                Resource = SecurityTokenConstants.AuthResource
            };

            return SecurityTokenConstants.TokenSignature + Encrypt.EncryptString(JsonConvert.SerializeObject(token));
        }

        public bool IsSecurityToken(string token)
        {
            return token != null && token.StartsWith(SecurityTokenConstants.TokenSignature, StringComparison.Ordinal);
        }

        public bool ValidateToken(string token)
        {
            if (!IsSecurityToken(token))
            {
                return false;
            }

            try
            {
                var content = Encrypt.DecryptString(token.Substring(SecurityTokenConstants.TokenSignature.Length));
                var securityToken = JsonConvert.DeserializeObject<SecurityToken>(content);

                return securityToken != null &&
                       securityToken.Resource == SecurityTokenConstants.AuthResource &&
                       Guid.TryParse(securityToken.UserId, out _);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (JsonException)
            {
                return false;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }
    }
}
