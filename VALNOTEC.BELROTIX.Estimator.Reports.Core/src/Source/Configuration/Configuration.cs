/*
 * Registers DefaultDataLoaderStore as the singleton IDataLoaderStore that estimator readers
 * resolve loaders from.
 */
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Configuration
{
    public static class Configuration
    {
        public static IServiceCollection AddEstimatorReportDataSource(this IServiceCollection services, IConfiguration configuration)
        {            
            // Singleton lifetime means the store's assembly scan runs once per service provider.
            services.AddSingleton<IDataLoaderStore, DefaultDataLoaderStore>();

            return services;
        }
    }
}
