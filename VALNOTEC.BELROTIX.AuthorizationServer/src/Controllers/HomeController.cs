/*
 * Serves the server's home, error and access-denied pages. The landing action sends visitors to
 * the configured RedirectUrl, falling back to the account login action when none is set, and the
 * error page asks IdentityServer for the details behind an error id.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.ViewModels;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Mvc;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Controllers
{
    [SecurityHeaders]
    public class HomeController : Controller
    {
        private readonly IIdentityServerInteractionService interaction;
        private readonly string redirectUri;

        public HomeController(IIdentityServerInteractionService interaction, AuthorizationServerOptions options)
        {
            this.interaction = interaction;
            // Read once per controller instance, at construction.
            this.redirectUri = options.RedirectUrl;
        }

        public IActionResult Index()
        {
            if (!this.redirectUri.HasValue())
            {
                return RedirectToLogin();
            }
            return this.Redirect(redirectUri);
        }

        private IActionResult RedirectToLogin() => this.RedirectToAction("Login", "Account");

        public async Task<IActionResult> Error(string errorId)
        {
            var vm = new ErrorViewModel();

            // A null context fails the type pattern, so the view gets a model whose Error stays
            // null.
            if (await interaction.GetErrorContextAsync(errorId) is ErrorMessage message)
            {
                vm.Error = message;
            }

            return View("Error", vm);
        }

        public IActionResult AccessDenied()
        {
            return View();
        }
    }
}
