// Stand-in for IIS integrated Windows authentication (the "Windows" scheme that IIS gives an application),
// which can't be had outside IIS on Windows. No Windows account signs in here: authentication gives no result,
// and a challenge answers 401 with "WWW-Authenticate: Negotiate", as IIS does for a browser without credentials.
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace WindowsAuthentication
{
    public class WindowsAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public WindowsAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            Response.StatusCode = 401;
            Response.Headers.Append("WWW-Authenticate", "Negotiate");
            return Task.CompletedTask;
        }
    }

    public static class WindowsAuthenticationExtensions
    {
        /// <summary>
        /// Registers the "Windows" scheme under the given display name.
        /// </summary>
        public static AuthenticationBuilder AddWindowsAuthentication(this AuthenticationBuilder builder, string scheme, string displayName)
        {
            return builder.AddScheme<AuthenticationSchemeOptions, WindowsAuthenticationHandler>(scheme, displayName, options => { });
        }
    }
}
