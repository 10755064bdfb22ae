/*
 * Base controller that gates feature actions behind authentication and per-feature permission
 * checks. Each Validate method returns null when its check passes and an IActionResult (such as a
 * redirect, 401 or 403) when it fails. Composite checks like ValidateGetView and
 * ValidatePostDelete run these in order and stop at the first non-null result. GetView and
 * PostDelete wrap a derived controller's delegate with those checks and turn a null delegate
 * result into 404. Permission checks pass the overridable FeatureName and the current request to
 * the access-control service, and Authorize offers a separate bearer-token check for API actions.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using IdentityServer4.ResponseHandling;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Threading.Tasks;
using System.Linq;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using IdentityServer4.Validation;
using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using System.Linq.Expressions;
using System.Net.Http.Headers;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    [AuthorizationExceptionFilter]
    public abstract class FeatureController : Controller
    {
        private readonly IUserAccessControlService accessControl;
        private readonly IAntiforgery antiforgery;
        /// <summary>
        /// Taken from options.RedirectUrl; when it has a value, unauthenticated users are
        /// redirected there instead of receiving 401.
        /// </summary>
        private readonly string redirectUri;
        private readonly HostingInfoService hostingInfo;
        private readonly IAuthenticationService authenticationService;
        protected readonly ILogger logger;
        private readonly ITokenValidationService tokenValidationService;

        public FeatureController(
            IUserAccessControlService accessControl,
            AuthorizationServerOptions options,
            HostingInfoService hostingInfo,
            IAntiforgery antiforgery,
            IAuthenticationService authenticationService,
            ILogger logger,
            ITokenValidationService tokenValidationService)
        {
            this.accessControl = accessControl;
            this.antiforgery = antiforgery;
            this.hostingInfo = hostingInfo;
            this.authenticationService = authenticationService;
            this.logger = logger;
            redirectUri = options.RedirectUrl;
            this.tokenValidationService = tokenValidationService;
        }

        /// <summary>
        /// ValidateGetView runs first, so viewGetter is invoked only for an authenticated user with
        /// access; a null from viewGetter means nothing to show and becomes 404.
        /// </summary>
        protected async Task<IActionResult> GetView(Func<Task<IActionResult>> viewGetter)
        {
            IActionResult validationResult = await ValidateGetView();
            if (validationResult != null) { return validationResult; }

            var view = await viewGetter();
            if (view != null) { return view; }

            return NotFound();
        }

        /// <summary>
        /// Same as the overload above, with param forwarded unchanged to viewGetter, so callers can
        /// pass a route value without capturing it in a closure.
        /// </summary>
        protected async Task<IActionResult> GetView<TParam>(TParam param, Func<TParam, Task<IActionResult>> viewGetter)
        {
            IActionResult validationResult = await ValidateGetView();
            if (validationResult != null) { return validationResult; }

            var view = await viewGetter(param);
            if (view != null) { return view; }

            return NotFound();
        }

        /// <summary>
        /// Authentication comes first, so an unauthenticated user gets a redirect or 401 and never
        /// reaches the permission check.
        /// </summary>
        protected async Task<IActionResult> ValidateGetView()
        {
            IActionResult result = await ValidateUserAuthenticated();
            if (result != null) { return result; }

            result = await ValidateCanAccess();
            if (result != null) { return result; }

            logger.LogInformation("Use granted access to view: {0}", GetRequestPath());
            return null;
        }

        /// <summary>
        /// Delete counterpart of GetView: delete runs only after ValidatePostDelete passes, and a
        /// null result from it yields 404.
        /// </summary>
        protected async Task<IActionResult> PostDelete<TParam>(TParam param, Func<TParam, Task<IActionResult>> delete)
        {
            IActionResult validationResult = await ValidatePostDelete();
            if (validationResult != null) { return validationResult; }

            var deleted = await delete(param);
            if (deleted != null) { return deleted; }

            return NotFound();
        }

        /// <summary>
        /// Order is authentication, then antiforgery token, then delete permission, so a request
        /// with a bad token is refused with 403 before any permission lookup.
        /// </summary>
        protected async Task<IActionResult> ValidatePostDelete()
        {
            IActionResult result = await ValidateUserAuthenticated();
            if (result != null) { return result; }

            result = await ValidateValidAntiForgeryToken();
            if (result != null) { return result; }

            result = await ValidateCanDelete();
            if (result != null) { return result; }

            logger.LogInformation("Use granted access to delete: {0}", GetRequestPath());
            return null;
        }

        /// <summary>
        /// FeatureName is empty unless a derived controller overrides it, in which case the
        /// access-control service receives an empty feature name.
        /// </summary>
        protected async Task<bool> CanAccess()
        {
            return await accessControl.CanAccess(FeatureName, Request);
        }

        protected async Task<IActionResult> ValidateCanAccess()
        {
            var canAccess = await CanAccess();
            if (!canAccess)
            {
                logger.LogInformation("User authenticated, but has no access to this view: {0}", GetRequestPath());
                return await AccessDenied();
            }

            return null;
        }

        protected async Task<bool> CanAdd()
        {
            return await accessControl.CanAdd(FeatureName, Request);
        }

        protected async Task<IActionResult> ValidateCanAdd()
        {
            var result = await CanAdd();
            if (!result)
            {
                logger.LogInformation("User authenticated, but has not been granted authorization to post add in: " +
                    "{0}", GetRequestPath());
                return await AccessDenied();
            }

            return null;
        }

        protected async Task<bool> CanDelete()
        {
            return await accessControl.CanDelete(FeatureName, Request);
        }

        /// <summary>
        /// Unlike the other ValidateCan methods, a refusal here goes through DeleteDenied, which
        /// derived controllers can override separately from AccessDenied.
        /// </summary>
        protected async Task<IActionResult> ValidateCanDelete()
        {
            var result = await CanDelete();
            if (!result)
            {
                logger.LogInformation("User authenticated, but has not been granted authorization to post delete in: " +
                    "{0}", GetRequestPath());
                return await DeleteDenied();
            }

            return null;
        }

        protected async Task<bool> CanEdit()
        {
            return await accessControl.CanEdit(FeatureName, Request);
        }

        protected async Task<IActionResult> ValidateCanEdit()
        {
            var result = await CanEdit();
            if (!result)
            {
                logger.LogInformation("User authenticated, but has not been granted authorization to post update in: " +
                    "{0}", GetRequestPath());
                return await AccessDenied();
            }

            return null;
        }

        /// <summary>
        /// Authenticates only against the default authenticate scheme; if no such scheme is
        /// configured, the user counts as unauthenticated.
        /// </summary>
        protected async Task<bool> IsUserAuthenticated()
        {
            string scheme = await GetCookieAuthenticationSchemeAsync();
            if (scheme == null) { return false; }

            var result = await authenticationService.AuthenticateAsync(HttpContext, scheme);
            return result.Succeeded;
        }

        private async Task<string> GetCookieAuthenticationSchemeAsync()
        {
            var schemeService = HttpContext.RequestServices.GetRequiredService<IAuthenticationSchemeProvider>();
            var scheme = await schemeService.GetDefaultAuthenticateSchemeAsync();
            return scheme?.Name;
        }

        /// <summary>
        /// True only for an unauthenticated user when a redirect URL is configured, as judged by
        /// StringUtils.HasValue.
        /// </summary>
        protected async Task<bool> ShouldRedirect()
        {
            var authenticated = await IsUserAuthenticated();
            if (authenticated) { return false; }

            return StringUtils.HasValue(redirectUri);
        }

        /// <summary>
        /// Has three outcomes: a redirect to redirectUri, 401 when there is no redirect URL, or
        /// null when the user is authenticated.
        /// </summary>
        protected async Task<IActionResult> ValidateUserAuthenticated()
        {
            var redirect = await ShouldRedirect();
            if (redirect)
            {
                logger.LogInformation("User not authenticated. Redirecting to {0}.", redirectUri);
                return Redirect(redirectUri);
            }

            var authenticated = await IsUserAuthenticated();
            if (!authenticated)
            {
                logger.LogInformation("User not authenticated and no redirect URL found.");
                return Unauthorized();
            }

            return null;
        }

        /// <summary>
        /// ValidateRequestAsync throws when the token is missing or does not match. Any exception
        /// is logged by its message and reported as false, so callers get a boolean instead of an
        /// exception.
        /// </summary>
        protected async Task<bool> IsValidAntiForgeryToken()
        {
            try
            {
                await antiforgery.ValidateRequestAsync(HttpContext);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
                return false;
            }
        }

        protected async Task<IActionResult> ValidateValidAntiForgeryToken()
        {
            var isValid = await IsValidAntiForgeryToken();
            if (!isValid)
            {
                logger.LogInformation("Invalid Antiforgery token from request to: {0}", GetRequestPath());
                return Forbidden();
            }

            return null;
        }

        /// <summary>
        /// The default refusal is 403 via Forbidden; derived controllers may override this to
        /// return a different result.
        /// </summary>
        protected virtual Task<IActionResult> AccessDenied()
        {
            return Task.FromResult<IActionResult>(Forbidden());
        }

        protected virtual Task<IActionResult> DeleteDenied()
        {
            return Task.FromResult<IActionResult>(Forbidden());
        }

        /// <summary>
        /// Forbid hands these properties to the configured forbid handler, with the host URL as the
        /// redirect target it may use.
        /// </summary>
        protected IActionResult Forbidden()
        {
            var properties = new AuthenticationProperties
            {
                RedirectUri = hostingInfo.GetHostUrl()
            };

            return Forbid(properties);
        }

        /// <summary>
        /// Bearer-style check for API calls, separate from the cookie check. For the header "Bearer
        /// abc", Parameter is "abc", and that value goes to the token validation service. A missing
        /// header returns false without calling the service.
        /// </summary>
        protected async Task<bool> Authorize()
        {
            if (!HttpContext.Request.Headers.ContainsKey("Authorization"))
                return false;

            var authHeader = AuthenticationHeaderValue.Parse(HttpContext.Request.Headers["Authorization"]);
            var token = authHeader.Parameter;

            return await tokenValidationService.Validate(token);
        }

        /// <summary>
        /// Used only in log messages; returns placeholder text when there is no context or the path
        /// is empty.
        /// </summary>
        private string GetRequestPath()
        {
            return HttpContext?.Request?.Path.HasValue == true ?
                HttpContext.Request.Path.Value : "(Unable to get Path)";
        }

        /// <summary>
        /// Empty by default; derived controllers override it to name the feature their permission
        /// checks apply to.
        /// </summary>
        protected virtual string FeatureName { get { return string.Empty; } }
    }
}
