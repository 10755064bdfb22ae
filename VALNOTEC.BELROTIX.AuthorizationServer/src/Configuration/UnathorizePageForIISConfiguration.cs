/*
 * Builds an ErrorViewModel that holds a fixed not-authorized message. It passes that model, with
 * the string "Error", to the two-argument AddUnathorizePageForIIS overload and returns that
 * overload's result for chaining.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.UnathorizePageForIIS.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.ViewModels;
using IdentityServer4.Models;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public static class UnathorizePageForIISConfiguration
    {
        public static IServiceCollection AddUnathorizePageForIIS(this IServiceCollection services)
        {
            var viewModel = new ErrorViewModel
            {
                Error = new ErrorMessage
                {
                    Error = "You are not authorized to access the application."
                }
            };
            return services.AddUnathorizePageForIIS("Error", viewModel);
        }
    }
}
