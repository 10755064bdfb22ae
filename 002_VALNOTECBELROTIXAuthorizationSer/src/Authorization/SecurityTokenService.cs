using System;
using IdentityModel;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure.Extensions;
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

        public SecurityTokenService(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        public string CreateToken()
        {
            var user = contextAccessor.HttpContext?.User;
            var token = new SecurityToken
            {
                UserId = user?.FindFirst(JwtClaimTypes.Subject)?.Value,
                Session = user.GetSession(),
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
