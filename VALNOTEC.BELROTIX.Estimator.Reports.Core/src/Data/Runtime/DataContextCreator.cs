/*
 * Builds the estimator data context for one report run. It resolves the runtime parameter service
 * from the injected provider on each call and turns the raw parameter values into runtime
 * parameters for the model. It then hands the provider, model, parameters and settings to a new
 * EstimatorDataRuntimeContext.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class DataContextCreator : IDataContextCreator
	{
		private readonly IServiceProvider provider;

		public DataContextCreator(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public IDataContext Create(ReportModel model, Dictionary<string, object> parameterValues, Dictionary<string, string> settings)
		{
			var parameterService = provider.GetRequiredService<IRuntimeReportParameterService>();
			var parameters = parameterService.GetParameters(model, parameterValues);

			return new EstimatorDataRuntimeContext(provider, model, parameters, settings);
		}
	}
}
