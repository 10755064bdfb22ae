/*
 * Sets the page that cookie authentication redirects to when access is denied.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    class ConfigureCookieOptions : IConfigureNamedOptions<CookieAuthenticationOptions>, IConfigureOptions<CookieAuthenticationOptions>
    {
        public ConfigureCookieOptions() { }

        public void Configure(CookieAuthenticationOptions options)
        {
            //Empty
        }

        /// <summary>
        /// The options factory invokes this named overload for each cookie scheme name, the default
        /// name included. Every scheme therefore redirects denied requests to /Home/AccessDenied,
        /// and the parameterless overload stays empty.
        /// </summary>
        public void Configure(string name, CookieAuthenticationOptions options)
        {
            options.AccessDeniedPath = "/Home/AccessDenied";
        }
    }
}
