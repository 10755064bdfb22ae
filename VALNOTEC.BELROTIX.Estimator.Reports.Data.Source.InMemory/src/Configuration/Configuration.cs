/*
 * Registers InMemoryDataLoaderStore as the IDataLoaderStore singleton, so one instance serves the
 * whole container, and returns the same collection so registrations can be chained.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using VALNOTEC.BELROTIX.Reports.Data;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Configuration
{
    public static class Configuration
    {
        public static IServiceCollection AddInMemoryData(this IServiceCollection services)
        {
            services.AddSingleton<IDataLoaderStore, InMemoryDataLoaderStore>();

            return services;
        }
    }
}
