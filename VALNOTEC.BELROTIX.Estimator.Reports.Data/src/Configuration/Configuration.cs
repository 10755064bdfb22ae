/*
 * Registers the estimator report data services on a service collection. It adds the configured
 * data source services first, then a singleton data group reader store, then whatever
 * AddDataSourceType registers for the configured source type.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Configuration;

using VALNOTEC.BELROTIX.Reports.Data.Runtime;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Configuration
{
    public static partial class Configuration
    {
        public static IServiceCollection AddEstimatorReportData(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddEstimatorReportDataSource(configuration);
            services.AddSingleton<IDataGroupReaderStore, DataGroupReaderStore>();

            // Runs last, after the source and reader store are registered.
            AddDataSourceType(services, configuration);

            return services;
        }

        /// <summary>
        /// The section's SourceType (WebApi or InMemory); WebApi when the section does not say.
        /// </summary>
        private static SourceType GetSourceType(IConfigurationSection sourceInfo)
        {
            // A section that names no SourceType yields WebApi.
            return sourceInfo.GetValue("SourceType", SourceType.WebApi);
        }
    }
}
