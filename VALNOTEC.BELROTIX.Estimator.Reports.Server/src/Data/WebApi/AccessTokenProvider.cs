/*
 * Reads the bearer token from the current HTTP request's Authorization header. It returns the text
 * after the scheme word, or an empty string when no bearer value is found.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public class AccessTokenProvider: IAccessTokenProvider
    {
        private readonly IHttpContextAccessor contextAccessor;

        public AccessTokenProvider(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        public string GetToken()
        {
            var request = contextAccessor.HttpContext.Request;

            if (request != null)
            {
                StringValues authorization = request.Headers["Authorization"];

                if (!StringValues.IsNullOrEmpty(authorization))
                {
                    // Only the first value of the header is inspected.
                    var bearer = authorization.FirstOrDefault();

                    if (bearer.IsPresent() && bearer.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    {
                        // "Bearer".Length + 1 is 7, which skips the scheme and its space; "bearer
                        // abc " yields "abc", because the prefix match ignores case and Trim drops
                        // the trailing space.
                        return bearer.Substring("Bearer".Length + 1).Trim();
                    }
                }
            }

            // Reached for a missing or empty header and for any other scheme.
            return string.Empty;
        }
    }
}
