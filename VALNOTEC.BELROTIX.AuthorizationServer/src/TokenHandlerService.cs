using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// The token handle of the current request: the parameter of its Authorization header, or
    /// null when the request has none.
    /// </summary>
    public class TokenHandlerService : ITokenHandlerService
    {
        private readonly IHttpContextAccessor contextAccessor;

        public TokenHandlerService(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        public string GetCurrentHanlder()
        {
            var request = contextAccessor.HttpContext?.Request;
            if (request == null || !request.Headers.TryGetValue("Authorization", out var authorizationHeader))
            {
                return null;
            }

            return AuthenticationHeaderValue.TryParse(authorizationHeader, out var header) ? header.Parameter : null;
        }
    }
}
