/*
 * Registers the Web API data source with dependency injection: WebApiOptions bound from the given
 * configuration, one loader store shared for the application's lifetime, and the client that the
 * loaders resolve.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi;
using VALNOTEC.BELROTIX.Reports.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Configuration
{
    public static class Configuration
    {
        public static IServiceCollection AddWebAPIData(this IServiceCollection services,IConfiguration configuration)
        {
            services.Configure<WebApiOptions>(configuration);
            services.AddSingleton<IDataLoaderStore, WebApiDataLoaderStore>();
            // Transient, so each resolution builds its own HttpClient, although all of them share
            // WebApiClient's static handler.
            services.AddTransient<WebApiClient>();
            return services;
        }
    }
}
