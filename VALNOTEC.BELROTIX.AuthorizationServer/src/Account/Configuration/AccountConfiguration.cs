/*
 * Registers account services and views with the host's dependency container. AddAccount returns
 * the same collection, so calls can chain.
 */
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.AuthorizationServer.Account.Services;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.Configuration
{
    public static class AccountConfiguration
    {
        public static IServiceCollection AddAccount(this IServiceCollection services)
        {
            services.AddTransient<AccountViewModelService>();
            services.Configure<RazorViewEngineOptions>(o =>
            {
                // {0} takes the view name, so Login maps to /Account/Views/Login.cshtml.
                o.ViewLocationFormats.Add("/Account/Views/{0}" + RazorViewEngine.ViewExtension);
            });
            return services;
        }
    }
}
