/*
 * Registers the request authorization pieces with dependency injection: binds the Security
 * configuration section to the token validation options and connects the request authorizer to the
 * token validator.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Authorization
{
    public static class AuthorizationConfiguration
    {
        public static IServiceCollection ConfigureAuthorization(this IServiceCollection services, IConfiguration configuration)
        {
            services.Configure<TokenValidationOptions>(configuration.GetSection("Security"));
            services.AddTransient<TokenValidationService>();
            services.AddTransient<IRequestAuthorizationService, AuthorizationService>();

            return services;
        }
    }
}
