using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source.Configuration;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Configuration
{
    public static partial class Configuration
    {
        /// <summary>
        /// The configuration section that holds the report data source settings.
        /// </summary>
        public const string DataSourceSectionName = "DataSource";

        /// <summary>
        /// Registers the loaders of the configured source: the Estimator Web API (the section's
        /// WebApiUrl) or the in-memory sample data.
        /// </summary>
        private static void AddDataSourceType(IServiceCollection services, IConfiguration configuration)
        {
            var section = configuration.GetSection(DataSourceSectionName);
            if (GetSourceType(section) == SourceType.InMemory)
            {
                services.AddInMemoryData();
            }
            else
            {
                services.AddWebAPIData(section);
            }
        }
    }
}
