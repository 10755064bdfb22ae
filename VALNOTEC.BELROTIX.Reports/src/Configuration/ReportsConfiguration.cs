namespace VALNOTEC.BELROTIX.Reports.Configuration
{
    using VALNOTEC.BELROTIX.Reports.Data;
    using VALNOTEC.BELROTIX.Reports.Parameters;
    using VALNOTEC.BELROTIX.Reports.Processing;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Provides reporting definitions' configuration extensions.
    /// </summary>
    public static class ReportsConfiguration
    {
        /// <summary>
        /// Adds reporting configuration to the specified <see cref="IServiceCollection" />.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection" /> to add services to.</param>
        /// <returns>
        /// The same service collection so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddReports(this IServiceCollection services)
        {
            // Core reporting services are registered first; the services below depend on them.
            Configuration.AddReportsCore(services);
            services.AddTransient<IReportDataSchemaService, ReportDataSchemaService>();
            services.AddTransient<IReportParametersConfiguration, DefaultReportParametersConfiguration>();
            // Stores are singletons, so the target assembly is scanned once per container.
            services.AddSingleton<IParameterConfiguratorStore, DefaultParameterConfiguratorStore>();
            // The singleton processing service keeps the root provider, so services that
            // processors resolve through the context come from the root scope.
            services.AddSingleton<IReportProcessingService, DefaulReportProcessingService>();
            services.AddSingleton<IReportProcessorStore, DefaultReportProcessorStore>();
            services.AddTransient<IReportDataFilteringService, DefaultReportDataFilteringService>();

            return services;
        }
    }
}
