using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using IdentityModel;
using IdentityServer4;
using IdentityServer4.Events;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;

using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure;
using VALNOTEC.BELROTIX.AuthorizationServer.Account;
using VALNOTEC.BELROTIX.AuthorizationServer.Account.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Account.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels;
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using UAParser;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Encrypt;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing;
using System.Security.Principal;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure.Extensions;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.Controllers
{
    [SecurityHeaders]
    public sealed class AccountController : Controller
    {
		#region Members

        private readonly IUserService userService;
        private readonly IIdentityServerInteractionService interactionService;
        private readonly IEventService events;
        private readonly AccountViewModelService accountService;
        private readonly ISessionService sessionService;
        private readonly IUserLicenseService licensingService;
        private readonly ILogger logger;
        private readonly IUserAccessControlService accessControl;
        private readonly IServiceProvider provider;
        private readonly IRemoveExpiredGrantsService removeGrantsService;

        #endregion

        #region Constructors

        public AccountController(
            IIdentityServerInteractionService interactionService,
            IEventService events,
            IUserService userService,
			AccountViewModelService accountService,
			ISessionService sessionService,
            IUserLicenseService licensingService,
            ILogger<AccountController> logger,
            IUserAccessControlService accessControl,
            IRemoveExpiredGrantsService removeGrantsService,
            IServiceProvider provider
			)
        {
            this.userService = userService ?? throw new ArgumentNullException(nameof(userService));
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.events = events ?? throw new ArgumentNullException(nameof(events));
            this.accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
            this.sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
            this.licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.accessControl = accessControl ?? throw new ArgumentNullException(nameof(accessControl));
            this.removeGrantsService = removeGrantsService ?? throw new ArgumentNullException(nameof(removeGrantsService));
            this.provider = provider;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Entry point into the login workflow
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        [HttpGet]
		public async System.Threading.Tasks.Task<IActionResult> Login(string returnUrl)
        {
            logger.LogInformation("Login GET.");

            // build a model so we know what to show on the login page
            var vm = await accountService.BuildLoginViewModelAsync(returnUrl);

            if (vm.IsExternalLoginOnly)
            {
                // we only have one option for logging in and it's an external provider
                return await ExternalLogin(vm.ExternalLoginScheme, returnUrl);
            }

            return View(vm);
        }

        /// <summary>
        /// Handle postback from username/password login
        /// </summary>
        /// <param name="model"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async System.Threading.Tasks.Task<IActionResult> Login(
            LoginInputModel model,
            string button)
        {
            logger.LogInformation("Login POST.");

            // the user clicked the "cancel" button
            if (button != AccountStrings.BtnLoginName)
            {
                // check if we are in the context of an authorization request
                var context = await interactionService.GetAuthorizationContextAsync(model.ReturnUrl);

                if (context != null)
                {
                    await interactionService.GrantConsentAsync(context, ConsentResponse.Denied);

                    // Si se canceló la pantalla de login
                    return Redirect(model.ReturnUrl);
                }
                else
                {
                    // Si no quedó desde ninguna otra pantalla
                    return Redirect("~/");
                }
            }

            if (ModelState.IsValid)
            {
                // validate username/password
                var isValid = await userService.ValidateCredentials(model.Email, model.Password);

                if (isValid)
                {
                    logger.LogDebug("Login POST - Valid credentials for user: " + model.Email);

                    var user = await userService.GetUserByEmail(model.Email);

                    // only set explicit expiration here if user chooses "remember me". 
                    // otherwise we rely upon expiration configured in cookie middleware.
                    AuthenticationProperties props = null;
                    if (AccountOptions.AllowRememberLogin && model.RememberLogin)
                    {
                        props = new AuthenticationProperties
                        {
                            IsPersistent = true,
                            ExpiresUtc = DateTimeOffset.UtcNow.Add(AccountOptions.RememberMeLoginDuration)
                        };
                    }

                    var result = await licensingService.CanLogin();

                    if (result.CanLogin)
                    {
                        await removeGrantsService.RemoveExpiredGrants();

                        return await DoLoginAndRedirect(user.Id, props, model.ReturnUrl);
                    }
                    else
                    {
                        var needRegistrationKey = result.Redirect && await accessControl.CanLoginAdd(nameof(FeatureId.RegisterApplication), user.Id);

                        if (needRegistrationKey)
                        {
                            // Redirigir a la pantalla de ingreso de registration key.
                            logger.LogInformation("Login POST. Can't login and redirect to registration key page");
                            var vmRk = accountService.BuildRegistrationKeyViewModel(user.Id, null, null, false);

                            return View(AccountStrings.RegistrationKeyName, vmRk);
                        }
                        else
                        {
                            // Mostrar un mensaje con el error.
                            logger.LogInformation("Login POST. Can't login and displays error message");
                            await OnLoginError(model, result.ErrorMsg);
                        }
                    }
                }
                else
                {
                    await OnLoginError(model, AccountStrings.InvalidCredentialsErrorMessage);
                }
            }

            // Si hay error en el login, volver a cargar los datos de la pantalla de login.
            var vm = await accountService.BuildLoginViewModelAsync(model);

            return View(vm);
        }

        /// <summary>
        /// initiate roundtrip to external authentication provider
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        [HttpGet]
        public async System.Threading.Tasks.Task<IActionResult> ExternalLogin(string provider, string returnUrl)
        {
            try
            {
                logger.LogInformation("ExternalLogin.");

                // start challenge and roundtrip the return URL
                var props = new AuthenticationProperties
                {
                    RedirectUri = Url.Action(AccountStrings.ExternalLoginCallbackName),
                    Items =
                    {
                        { "returnUrl", returnUrl }
                    }
                };

                if (provider == AccountOptions.WindowsAuthenticationSchemeName)
                {
                    logger.LogInformation("ExternalLogin - Windows Authentication");

                    var authResult = await HttpContext.AuthenticateAsync(AccountOptions.WindowsAuthenticationSchemeName);
                    var wp = authResult?.Principal as WindowsPrincipal;

                    if (wp != null)
                    {
                        var user = await userService.FindByExternalProvider(wp.Identity.Name);
                        if (user == null || !UserUtils.IsEnabled(user))
                        {
                            // Si no existe como usuario en el Flex o está deshabilitado.
                            throw new Exception(AccountStrings.InvalidWindowsUser);
                        }

                        var result = await licensingService.CanLogin();

                        logger.LogInformation("ExternalLogin - Windows User Authenticated: " + wp.Identity.Name);

                        props.Items.Add("scheme", AccountOptions.WindowsAuthenticationSchemeName);

                        // issue authentication cookie for user
                        var id = new ClaimsIdentity(AccountOptions.WindowsAuthenticationSchemeName);
                        id.AddClaim(new Claim(JwtClaimTypes.Subject, wp.Identity.Name));
                        id.AddClaim(new Claim(JwtClaimTypes.Name, wp.Identity.Name));

                        // add the groups as claims -- be careful if the number of groups is too large
                        if (AccountOptions.IncludeWindowsGroups)
                        {
                            var wi = wp.Identity as WindowsIdentity;
                            var groups = wi.Groups.Translate(typeof(NTAccount));
                            var roles = groups.Select(x => new Claim(JwtClaimTypes.Role, x.Value));

                            id.AddClaims(roles);
                        }

                        logger.LogInformation("ExternalLogin - Create TEMP cookie");
                        await HttpContext.SignInAsync(
                            IdentityServerConstants.ExternalCookieAuthenticationScheme,
                            new ClaimsPrincipal(id),
                            props);

                        if (result.CanLogin)
                        {
                            // After creating the TEMP cookie we are redirected to the ExternalLoginCallback,
                            // which will then finish the creation of the real cookie and do the login

                            logger.LogInformation("ExternalLogin - Redirect to ExternalLoginCallback");

                            // Despues de crear la cookie se redirige a ExternalLoginCallback donde se termina
                            // de crear la cookie
                            return Redirect(props.RedirectUri);
                        }
                        else
                        {
                            var needRegistrationKey = result.Redirect && await accessControl.CanLoginAdd(nameof(FeatureId.RegisterApplication), user.Id);

                            if (needRegistrationKey)
                            {
                                // Redirigir a la pantalla de carga de Registration key.
                                logger.LogInformation("ExternalLogin. Can't login and redirect to registration key page");
                                var vmRk = accountService.BuildRegistrationKeyViewModel(user.Id, null, returnUrl, true);
                                string userIdEnc = Encrypt.EncryptString(user.Id.ToString());

                                return RedirectToAction(AccountStrings.RegistrationKeyName, new { returnUrl = returnUrl, userId = userIdEnc, isExternalLogin = true });
                            }
                            else
                            {
                                logger.LogInformation("ExternalLogin. Can't login and display error message");
                                var vm = await accountService.BuildLoginViewModelAsync(returnUrl);
                                await OnLoginError(vm, result.ErrorMsg);

                                return View(AccountStrings.LoginName, vm);
                            }
                        }
                    }

                    // No se logra el login con Windows Authentication, entonces se redirige al provider.
                    logger.LogInformation("ExternalLogin - Windows Authentication Challenge");

                    return Challenge(AccountOptions.WindowsAuthenticationSchemeName);
                }

                props.Items.Add("scheme", provider);

                return Challenge(props, provider);
            }
            catch (Exception ex)
            {
                logger.LogError("ExternalLogin GET - Error: " + ex.Message);

                ModelState.AddModelError("External", ex.Message);

                var vm = await accountService.BuildLoginViewModelAsync((string)null);

                return View(AccountStrings.LoginName, vm);
            }
        }

        /// <summary>
        /// Post processing of external authentication
        /// </summary>
        [HttpGet]
        public async System.Threading.Tasks.Task<IActionResult> ExternalLoginCallback()
        {
            string returnUrl = null;
            bool isValidUrl = false;
            string externalUserId = null;

            try
            {
                // read external identity from the temporary cookie
                logger.LogInformation("ExternalLoginCallback - Reading external identity from the temporary cookie.");

                var result = await HttpContext.AuthenticateAsync(IdentityServerConstants.ExternalCookieAuthenticationScheme);
                if (result?.Succeeded != true)
                {
                    throw new Exception(AccountStrings.ExternalAuthenticationError);
                }

                // lookup our user and external provider info
                logger.LogInformation("ExternalLoginCallback - Retrieving claims of the external user.");

                var externalUser = result.Principal;
                var claims = externalUser.Claims.ToList();

                // try to determine the unique id of the external user (issued by the provider)
                logger.LogInformation("ExternalLoginCallback - Determining the unique id of the external user.");

                var userIdClaim = claims.FirstOrDefault(x => x.Type == JwtClaimTypes.Subject);
                if (userIdClaim == null)
                {
                    userIdClaim = claims.FirstOrDefault(x => x.Type == ClaimTypes.NameIdentifier);
                }
                if (userIdClaim == null)
                {
                    throw new Exception(AccountStrings.InvalidWindowsUser);
                }

                // remove the user id claim so we don't include it as an extra claim if/when we provision the user
                claims.Remove(userIdClaim);

                externalUserId = userIdClaim.Value;

                var provider = result.Properties.Items["scheme"];
                if (string.IsNullOrEmpty(provider))
                {
                    throw new Exception("Scheme " + provider + " not found.");
                }

                // retrieve return URL
                logger.LogInformation("ExternalLoginCallback - Validating return URL.");

                returnUrl = result.Properties.Items["returnUrl"];
                isValidUrl = interactionService.IsValidReturnUrl(returnUrl) || Url.IsLocalUrl(returnUrl);

                // check if the external user exists in the Data Base.
                logger.LogInformation("ExternalLoginCallback - Checking if user exists in EstimatorFLEX.");

                var user = await userService.FindByExternalProvider(externalUserId);
                if (user == null || !UserUtils.IsEnabled(user))
                {
                    throw new Exception(AccountStrings.InvalidWindowsUser);
                }

                // this allows us to collect any additonal claims or properties for the specific protocols used and store them in the local auth cookie.
                // this is typically used to store data needed for signout from those protocols.
                var additionalClaims = new List<Claim>();
                var sidClaim = claims.FirstOrDefault(x => x.Type == JwtClaimTypes.SessionId);
                if (sidClaim != null)
                {
                    additionalClaims.Add(new Claim(JwtClaimTypes.SessionId, sidClaim.Value));
                }

                // Add the session as a claim
                sessionService.AddSessionClaim(additionalClaims);

				AuthenticationProperties props = null;
				// if the external provider issued an id_token, we'll keep it for signout
				var id_token = result.Properties.GetTokenValue("id_token");
				if (id_token != null)
				{
					props = new AuthenticationProperties();
					props.StoreTokens(new[] { new AuthenticationToken { Name = "id_token", Value = id_token } });
				}

                // issue authentication cookie for user
                logger.LogInformation("ExternalLoginCallback - Issuing authentication cookie for user: " + user.Email);

                await events.RaiseAsync(new UserLoginSuccessEvent(provider, externalUserId, user.Id.ToString(), user.Email, true));
                await HttpContext.SignInAsync(user.Id.ToString(), user.Email, provider, props, additionalClaims.ToArray());

                // update last login
                logger.LogInformation("ExternalLoginCallback - Updating user's last login.");
				await userService.UpdateLastLogin(user.Id);


                // delete temporary cookie used during external authentication
                logger.LogInformation("ExternalLoginCallback - Deleting temporary cookie used during external authentication.");
                await HttpContext.SignOutAsync(IdentityServerConstants.ExternalCookieAuthenticationScheme);

                // Remove expired grants
                await removeGrantsService.RemoveExpiredGrants();

                // validate return URL and redirect back to authorization endpoint or a local page
                logger.LogInformation("ExternalLoginCallback - Redirecting back to authorization endpoint or a local page.");
                if (isValidUrl)
                {
                    return Redirect(returnUrl);
                }

                return Redirect("~/");
            }
            catch (Exception e)
            {
                logger.LogError("ExternalLoginCallback - ExternalUserId: " + externalUserId + " | Error: " + e.Message);

                if (externalUserId.HasValue())
                {
                    await events.RaiseAsync(new UserLoginFailureEvent(externalUserId, e.Message, true));
                }

                ModelState.AddModelError("External", e.Message);

                var vm = await accountService.BuildLoginViewModelAsync(isValidUrl ? returnUrl : null);

                return View(AccountStrings.LoginName, vm);
            }
        }

        /// <summary>
        /// Show logout page
        /// </summary>
        [HttpGet]
        public async System.Threading.Tasks.Task<IActionResult> Logout(string logoutId)
        {
            logger.LogInformation("Logout GET.");

            // build a model so the logout page knows what to display
            var vm = await accountService.BuildLogoutViewModelAsync(logoutId);

            if (vm.ShowLogoutPrompt == false)
            {
                // if the request for logout was properly authenticated from IdentityServer, then
                // we don't need to show the prompt and can just log the user out directly.
                return await Logout(vm);
            }

            return View(vm);
        }

        /// <summary>
        /// Handle logout page postback
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async System.Threading.Tasks.Task<IActionResult> Logout(LogoutInputModel model)
        {
            logger.LogInformation("Logout POST.");

            // build a model so the logged out page knows what to display
            var vm = await accountService.BuildLoggedOutViewModelAsync(model.LogoutId);

            var user = HttpContext.User;
            if (user?.Identity.IsAuthenticated == true)
            {
                logger.LogInformation("Logout POST - Signout Authenticated User");

                // delete local authentication cookie
                await HttpContext.SignOutAsync();

                // raise the logout event
                await events.RaiseAsync(new UserLogoutSuccessEvent(user.GetSubjectId(), user.GetDisplayName()));
            }

            // check if we need to trigger sign-out at an upstream identity provider
            if (vm.TriggerExternalSignout)
            {
                // build a return URL so the upstream provider will redirect back
                // to us after the user has logged out. this allows us to then
                // complete our single sign-out processing.
                string url = Url.Action("Logout", new { logoutId = vm.LogoutId });

                // this triggers a redirect to the external provider for sign-out
                return SignOut(new AuthenticationProperties { RedirectUri = url }, vm.ExternalAuthenticationScheme);
            }
            else
            {
                if (AccountOptions.ShowLoggedOutView)
                {
                    logger.LogInformation("Logout POST - Showing LoggedOut View");
                    return View("LoggedOut", vm);
                }

                if (vm.AutomaticRedirectAfterSignOut && !string.IsNullOrEmpty(vm.PostLogoutRedirectUri))
                {
                    logger.LogInformation("Logout POST - Redirecting to " + vm.PostLogoutRedirectUri);
                    return Redirect(vm.PostLogoutRedirectUri);
                }

                return Redirect("~/");
            }
        }

        /// <summary>
        /// Shows form for Registration Key Activation
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <param name="userId"></param>
        /// <param name="isExternalLogin"></param>
        /// <returns></returns>
        [HttpGet]
        public async System.Threading.Tasks.Task<IActionResult> RegistrationKey(string returnUrl, string userId, bool isExternalLogin)
        {
            var decryptedUserId = Guid.Parse(Encrypt.DecryptString(userId));
            if (decryptedUserId == Guid.Empty)
                return Redirect("~/");

            try
            {
                if (!(await accessControl.CanLoginAdd(nameof(FeatureId.RegisterApplication), decryptedUserId)))
                    throw new NotEnoughRightsException();

                logger.LogInformation("Registration Key GET.");

                var vm = accountService.BuildRegistrationKeyViewModel(decryptedUserId, null, null, false);

                return View(AccountStrings.RegistrationKeyName, vm);
            }
            catch (Exception ex)
            {
                logger.LogInformation("Registration Key GET. Exception");
                var vm = accountService.BuildRegistrationKeyViewModel(decryptedUserId, ex.Message, null, false);

                return View(vm);
            }
        }

        /// <summary>
        /// Handle postback from the registration key activation form
        /// </summary>
        /// <param name="model"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async System.Threading.Tasks.Task<IActionResult> RegistrationKey(RegistrationKeyModel model, string button)
        {
            try
            {
                var decryptedUserId = Guid.Parse(Encrypt.DecryptString(model.UserId));

                logger.LogInformation("Registration Key POST.");

                if (!(await accessControl.CanLoginAdd(nameof(FeatureId.RegisterApplication), decryptedUserId)))
                    throw new NotEnoughRightsException();

                // Comprobación de que la PK esté bien formada.
                if (model.RegistrationKey == null || model.RegistrationKey.Length != 32)
                {
                    model.MessageError = AccountStrings.InvalidProductKey;

                    return View(model);
                }

                if (button == AccountStrings.BtnActivateOnLine)
                {
                    var service = provider.GetService<IActivateOnLineService>();
                    await service.ActivateOnLineAsync(model.RegistrationKey);

                    logger.LogInformation("Registration Key POST. Activation On Line Success");

                    if (model.IsExternalLogin)
                    {
                        // After creating the TEMP cookie we are redirected to the ExternalLoginCallback,
                        // which will then finish the creation of the real cookie and do the login

                        logger.LogInformation("ExternalLogin - Redirect to ExternalLoginCallback");

                        return Redirect(Url.Action(AccountStrings.ExternalLoginCallbackName));
                    }
                    else
                    {
                        // Reintenta el login.
                        return await DoLoginAndRedirect(decryptedUserId, null, model.ReturnUrl);
                    }
                }
                else if (button == AccountStrings.BtnChallengeKey)
                {
                    var service = provider.GetService<IChallengeKeyService>();
                    var challengeKeyStr = await service.CreateAsync(model.RegistrationKey, "Activation", true);

                    logger.LogInformation("Registration Key POST. Get Challenge key");
                    model.ChallengeKey = challengeKeyStr;
                    model.ByCode = true;

                    return View("RegistrationKeyByCode", model);
                }
                else if (button == AccountStrings.BtnActivateByCode)
                {
                    var service = provider.GetService<IActivateByCodeService>();
                    await service.ActivateByCodeAsync(model.RegistrationKey, model.ResponseCode);

                    logger.LogInformation("Registration Key POST. Activation by Code Success");

                    if (model.IsExternalLogin)
                    {
                        // After creating the TEMP cookie we are redirected to the ExternalLoginCallback,
                        // which will then finish the creation of the real cookie and do the login

                        logger.LogInformation("ExternalLogin - Redirect to ExternalLoginCallback");

                        return Redirect(Url.Action(AccountStrings.ExternalLoginCallbackName));
                    }
                    else
                    {
                        // Reintenta el login.
                        return await DoLoginAndRedirect(decryptedUserId, null, model.ReturnUrl);
                    }
                }
                else if (button == AccountStrings.BtnCancelByCode)
                {
                    model.MessageError = "";
                    return View(AccountStrings.RegistrationKeyName, model);
                }
                else
                {
                    throw new InvalidOperationException(AccountStrings.OptionNotAvailable);
                }
            }
            catch (InvalidOperationException ex)
            {
                logger.LogInformation("Registration Key POST. Handled exception");
                model.MessageError = ex.Message;

                return model.ByCode ? View("RegistrationKeyByCode", model) : View(model);
            }
            catch (Exception ex)
            {
                logger.LogInformation("Registration Key POST. Unhandled exception");
                model.MessageError = ex.Message;

                return model.ByCode ? View("RegistrationKeyByCode", model) : View(model);
            }
        }

        #endregion

        #region Private Methods

        private async System.Threading.Tasks.Task OnLoginError(LoginInputModel model, string error)
		{
			// Error de login
			await events.RaiseAsync(new UserLoginFailureEvent(model.Email, error, true));
			ModelState.AddModelError("", error);
		}

        private async System.Threading.Tasks.Task<IActionResult> DoLoginAndRedirect(Guid userId, AuthenticationProperties props, string returnUrl)
        {
            var claims = new List<Claim>();
            var user = await userService.GetUser(userId);

            // Add the session as a claim
            sessionService.AddSessionClaim(claims);

            // Issue authentication cookie with claims
            logger.LogInformation("Login POST - Issuing authentication cookie for user: " + user.Email);

            await HttpContext.SignInAsync(userId.ToString(), user.Email, props, claims.ToArray());

            // update last login
            logger.LogInformation("Login POST - Updating user's last login.");
			
			await userService.UpdateLastLogin(userId);

            // raise the login event
            await events.RaiseAsync(new UserLoginSuccessEvent(user.Email, userId.ToString(), user.Name, true));

            // check if we are in the context of an authorization request
            if (interactionService.IsValidReturnUrl(returnUrl) || Url.IsLocalUrl(returnUrl))
            {
                logger.LogInformation("Login POST - Redirecting back to authorization endpoint or a local page.");
                // Redirigir al retorno original.
                return Redirect(returnUrl);
            }

            // Redireccionar al front end.
            return Redirect("~/");

        }
        #endregion
    }
}
