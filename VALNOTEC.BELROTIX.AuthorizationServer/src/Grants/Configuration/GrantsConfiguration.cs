/*
 * Registers the grant repository and the view-model service as transient, so each resolution gets
 * a new instance, and adds /Grants/Views/ to the Razor view search paths.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Configuration
{
    public static class GrantsConfiguration
    {
        public static IServiceCollection AddGrants(this IServiceCollection services)
        {
            services.AddTransient<IGrantRepository, GrantRepository>();
            services.AddTransient<GrantsViewModelService>();

            services.Configure<RazorViewEngineOptions>(o =>
            {
                // {0} is the view name, so a view named Index resolves to
                // /Grants/Views/Index.cshtml.
                o.ViewLocationFormats.Add("/Grants/Views/{0}" + RazorViewEngine.ViewExtension);
            });

            return services;
        }
    }
}
