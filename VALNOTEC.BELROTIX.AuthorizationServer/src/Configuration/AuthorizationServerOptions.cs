/*
 * Holds the server's public host settings; Host joins scheme and domain into a base URL, or yields
 * null when either part lacks a value.
 */
using Microsoft.AspNetCore.Builder;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public class AuthorizationServerOptions
    {
        public AuthorizationServerOptions()
        {
        }

        public string HostScheme { get; set; }

        public string HostDomain { get; set; }

        public string Host => (!HostDomain.HasValue() || !HostScheme.HasValue())
            ? null
            : StringUtils.BuildUrlFromScheme(HostScheme, HostDomain, null);
        
        /// <summary>
        /// Case-insensitive prefix test, so "HTTPS" also counts.
        /// </summary>
        public bool IsHttps => HostScheme.HasValue() && HostScheme.StartsWith("https", System.StringComparison.OrdinalIgnoreCase);

        public string RedirectUrl { get; set; }
    }
}
