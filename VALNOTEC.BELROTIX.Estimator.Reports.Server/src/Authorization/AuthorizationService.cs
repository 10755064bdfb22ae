/*
 * Gatekeeper for report requests: Authorize pulls a Bearer token from the Authorization header,
 * hands it to the token validation service, and returns normally only when validation succeeds.
 * Every other outcome throws the access-denied report exception, so callers treat a completed task
 * as permission granted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

using VALNOTEC.BELROTIX.Reports;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Authorization
{
    public class UnauthorizeException : ReportException
    {
        public UnauthorizeException() : base(ReportErrorCode.AccessDenied, ReportErrorSource.Server, "You are not authorized to access reports.") { }
    }
    
    public class AuthorizationService : IRequestAuthorizationService
    {
        const string scheme = "Bearer";
        private readonly TokenValidationService tokenValidation;

        public AuthorizationService(TokenValidationService tokenValidation)
        {
            this.tokenValidation = tokenValidation;
        }

        public async Task Authorize(HttpRequest request)
        {
            var token = GetToken(request);
            // A missing token is rejected here, before any remote validation call is made.
            if (!StringUtils.IsPresent(token))
                throw new UnauthorizeException();

            var valid = await tokenValidation.Validate(token);
            if (valid)
                return;

            throw new UnauthorizeException();
        }
        /// <summary>
        /// Returns null when the header is absent or empty, when its first value is empty, or when
        /// that value uses another scheme.
        /// </summary>
        private string GetToken(HttpRequest request)
        {
            var values = request.Headers["Authorization"];
            if (!StringValues.IsNullOrEmpty(values))
            {
                var schemeValue = values.FirstOrDefault();
                if (string.IsNullOrEmpty(schemeValue))
                    return null;
                // Only the first header value is read and the scheme match ignores case, so
                // "bearer abc " skips the seven-character "Bearer " prefix to leave "abc ", which
                // Trim turns into "abc".
                if (schemeValue.StartsWith(scheme + " ", StringComparison.OrdinalIgnoreCase))
                    return schemeValue.Substring(scheme.Length + 1).Trim();
            }

            return null;
        }
    }
}
