/*
 * Registers the estimator's report data context creator and custom parameter provider on a service
 * collection, then returns that same collection so registration calls can be chained.
 */
using VALNOTEC.BELROTIX.Estimator.Reports;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Configuration
{
	public static class Configuration
	{
		public static IServiceCollection AddEstimatorReports(this IServiceCollection services)
		{
			services.AddTransient<IDataContextCreator, Data.Runtime.DataContextCreator>();

			services.AddSingleton<ICustomRuntimeReportParameterProvider, CustomRuntimeReportParameterProvider>();
			return services;
		}
	}
}
