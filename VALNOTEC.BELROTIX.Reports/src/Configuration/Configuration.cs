/*
 * Registers the core reporting services with a dependency injection container and returns the same
 * collection so calls can be chained. Singleton registrations are built once and shared by every
 * resolution. These include the assembly and model type providers, the group reader store, the
 * custom parameter provider, the data source cache and the report store. Transient ones, the
 * creators, services and key generator, are new on each resolution, so state they need to keep
 * between runs must live in the singletons.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using VALNOTEC.BELROTIX.Reports.Storage;

using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Reports.Configuration {

    public static class Configuration {

        public static IServiceCollection AddReportsCore(this IServiceCollection services) {
            services.AddSingleton<ITargetAssemblyProvider, DefaultTargetAssemblyProvider>();
            services.AddSingleton<IReportModelTypeProvider, DefaultReportModelTypeProvider>();
            services.AddTransient<IReportModelStore, DefaultReportModelStore>();
            services.AddSingleton<IDataGroupReaderStore, DefaultDataGroupReaderStore>();
            services.AddTransient<IDataContextCreator, DefaultDataContextCreator>();
            services.AddSingleton<ICustomRuntimeReportParameterProvider, DefaultCustomRuntimeReportParameterProvider>();
            services.AddTransient<IRuntimeReportParameterService, DefaultRuntimeReportParameterService>();
            services.AddTransient<IReportRuntimeDataSourceService, DefaultReportRuntimeDataSourceService>();
            // Registered as a singleton, so one cache serves every transient data source service
            // the container creates.
            services.AddSingleton<IReportRuntimeDataSourceCache, DefaultReportRuntimeDataSourceCache>();
            services.AddTransient<IReportRuntimeDataSourceCacheKeyGenerator, DefaultReportRuntimeDataSourceCacheKeyGenerator>();

            // A single IReportStore instance serves the whole container, so reports added through
            // it stay visible to every later resolution.
            services.AddSingleton<IReportStore, InMemmoryReportStore>();
            return services;
        }

    }
}
