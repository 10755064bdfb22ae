/*
 * Lets callers check permissions straight from an HTTP request or from a user id they already
 * hold. Each request-based check reads the Authorization header and turns its token into a user id
 * through GetUserByHandler. It then builds an AccessControlContext and passes it to the matching
 * service method, which is supplied as a delegate. EnsureHasPermission wraps any such request
 * check and turns a false result into an exception.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Http;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public static class UserAccessControlServiceExtensions
    {
        public static async Task<bool> CanAccess(this IUserAccessControlService service, string feature, HttpRequest request)
        {
            return await service.HasPermission(feature, request, (context) => service.CanAccess(context));
        }

        public static async Task<bool> CanAdd(this IUserAccessControlService service, string feature, HttpRequest request)
        {
            return await service.HasPermission(feature, request, (context) => service.CanAdd(context));
        }

        public static async Task<bool> CanDelete(this IUserAccessControlService service, string feature, HttpRequest request)
        {
            return await service.HasPermission(feature, request, (context) => service.CanDelete(context));
        }

        public static async Task<bool> CanEdit(this IUserAccessControlService service, string feature, HttpRequest request)
        {
            return await service.HasPermission(feature, request, (context) => service.CanEdit(context));
        }

        /// <summary>
        /// Skips the header and token lookup and uses the given user id directly. An empty id
        /// therefore reaches Validate and throws there instead of returning false.
        /// </summary>
        public static async Task<bool> CanLoginAdd(this IUserAccessControlService service, string feature, Guid user)
        {
            return await service.HasLoginPermission(feature, user, (context) => service.CanAdd(context));
        }

        /// <summary>
        /// Verifica a permissão de acesso do usuário lendo o token bearer de autenticação passado todas as requisições.
        /// </summary>
        /// <param name="permissionCheck">Método de verificação da permição.</param>
        public static async Task EnsureHasPermission(
            this IUserAccessControlService service,
            string feature,
            HttpRequest request,
            Func<string, HttpRequest, Task<bool>> permissionCheck)
        {
            // A false result becomes UnauthorizedAccessException, so code after this call runs
            // only for authorized requests. The CanX extensions above fit this delegate as method
            // groups.
            var isAuthorized = await permissionCheck.Invoke(feature, request);
            if (!isAuthorized)
            {
                throw new UnauthorizedAccessException();
            }
        }

        public static async Task<bool> HasPermission(this IUserAccessControlService service, string feature, HttpRequest request, Func<AccessControlContext, Task<bool>> permissionCheck)
        {
            // A request without an Authorization header is denied before the service is called.
            if (!request.Headers.TryGetValue("Authorization", out var authorizationHeader))
            {
                return false;
            }

            // Parameter is the part after the scheme: for "Bearer abc123" it is "abc123", which is
            // then treated as a reference token handle. A malformed header makes Parse throw.
            var tokenHandler = AuthenticationHeaderValue.Parse(authorizationHeader).Parameter;
            var userId = await service.GetUserByHandler(tokenHandler);
            // A token that no grant matches has no user and is denied.
            if (userId == Guid.Empty)
            {
                return false;
            }

            var context = new AccessControlContext(feature, userId);

            // The delegate decides which permission is checked; this method only resolves the user
            // behind the token.
            return await permissionCheck(context);
        }

        private static async Task<bool> HasLoginPermission(this IUserAccessControlService service, string feature, Guid userId, Func<AccessControlContext, Task<bool>> permissionCheck)
        {
            var context = new AccessControlContext(feature, userId);

            return await permissionCheck(context);
        }
    }
}
