/*
 * Builds the WebSocket address of the events endpoint: "wss" or "ws" from the IsHttps option, then
 * the HostDomain option, or else the request's Host header when that option is not set.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public static class HttpContextExtensions
    {
        public static string GetWebSocketUri(this HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // GetRequiredService throws when the options are not registered in the request's
            // services.
            var options = context.RequestServices.GetRequiredService<AuthorizationServerOptions>();
            var hostDomain = options.HostDomain;
            var protocol = options.IsHttps ? "wss" : "ws";

            // A configured HostDomain is used as given: it is neither trimmed nor lower-cased.
            if (!StringUtils.IsPresent(hostDomain))
            {
                hostDomain = context.Request.Host.Value;
                if (hostDomain.EndsWith("/"))
                {
                    // Example: a host of "Example.com:5000/" becomes "example.com:5000" after this
                    // step and the lower-casing below.
                    hostDomain = hostDomain.Substring(0, hostDomain.Length - 1);
                }

                hostDomain = hostDomain.ToLowerInvariant();
            }

            return $"{protocol}://{hostDomain}/events";
        }
    }
}
