using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Adds the content-type, framing, content-security and referrer headers to every page
    /// a controller returns.
    /// </summary>
    public class SecurityHeadersAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext context)
        {
            if (context.Result is ViewResult)
            {
                var headers = context.HttpContext.Response.Headers;

                if (!headers.ContainsKey("X-Content-Type-Options"))
                {
                    headers.Append("X-Content-Type-Options", "nosniff");
                }

                if (!headers.ContainsKey("X-Frame-Options"))
                {
                    headers.Append("X-Frame-Options", "SAMEORIGIN");
                }

                var csp = "default-src 'self'; object-src 'none'; frame-ancestors 'none'; sandbox allow-forms allow-same-origin allow-scripts; base-uri 'self';";

                if (!headers.ContainsKey("Content-Security-Policy"))
                {
                    headers.Append("Content-Security-Policy", csp);
                }

                if (!headers.ContainsKey("X-Content-Security-Policy"))
                {
                    headers.Append("X-Content-Security-Policy", csp);
                }

                if (!headers.ContainsKey("Referrer-Policy"))
                {
                    headers.Append("Referrer-Policy", "no-referrer");
                }
            }
        }
    }
}
