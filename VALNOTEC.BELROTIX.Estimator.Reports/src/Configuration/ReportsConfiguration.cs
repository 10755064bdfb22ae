using System;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using VALNOTEC.BELROTIX.Estimator.Reports.Data.Configuration;
using VALNOTEC.BELROTIX.Estimator.Reports.ReportModels;
using VALNOTEC.BELROTIX.Estimator.Reports.Services;
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Storage;
using VALNOTEC.BELROTIX.Reports.Web.Configuration;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Configuration
{
    public static class ReportsConfiguration
    {
        /// <summary>
        /// Registers the web reports, then the estimator parts over them (last registration wins):
        /// the data context creator, the data readers and the configured data source, the
        /// estimator report models, processors and configurators (this assembly) and the data
        /// filter.
        /// </summary>
        public static IServiceCollection ConfigureEstimatorReports(this IServiceCollection services, IConfiguration configuration, Action<IReportStore> addReports)
        {
            services.AddWebReports(addReports);
            services.AddEstimatorReports();
            services.AddEstimatorReportData(configuration);

            services.AddSingleton<ITargetAssemblyProvider, TargetAssemblyProvider>();
            services.AddTransient<IReportModelStore, ReportModelStore>();
            services.AddTransient<IReportDataFilteringService, ReportDataFilteringService>();

            return services;
        }
    }
}
