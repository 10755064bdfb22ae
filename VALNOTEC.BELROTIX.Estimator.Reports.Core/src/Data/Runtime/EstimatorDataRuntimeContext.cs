/*
 * Estimator report data context that keeps the service provider alongside the base model,
 * parameters and settings, and adds typed lookups over all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class EstimatorDataRuntimeContext : DataContext
	{
		private readonly IServiceProvider provider;

		public EstimatorDataRuntimeContext(IServiceProvider provider, ReportModel model, IEnumerable<RuntimeReportParameter> parameters, Dictionary<string, string> contextSettings)
			: base(model, parameters, contextSettings)
		{
			this.provider = provider;
		}

		/// <summary>
		/// Returns the first parameter whose runtime type is TParam or derives from it, or null
		/// when none matches.
		/// </summary>
		public TParam GetParameter<TParam>() where TParam : RuntimeReportParameter
		{
			return parameters
				.Values
				.FirstOrDefault(p => p is TParam)
				as TParam;
		}

		/// <summary>
		/// Gives Guid.Empty both when the setting is absent and when its text does not parse as a
		/// Guid.
		/// </summary>
		public Guid GetGuidSetting(string name)
		{
			if (!contextSettings.TryGetValue(name, out string value) || !Guid.TryParse(value, out Guid result))
			{
				return Guid.Empty;
			}

			return result;
		}

		public TParam GetParameter<TParam>(string name) where TParam : RuntimeReportParameter
		{
			return GetParameter(name) as TParam;
		}

		/// <summary>
		/// Gives default when the stored data is null or of another type, e.g. an int stored under
		/// name and requested as string yields null.
		/// </summary>
		public TData GetContextData<TData>(string name)
		{
			var data = GetContextData(name);

			if (data == null)
			{
				return default;
			}

			if (data is TData)
			{
				return (TData)data;
			}

			return default;
		}

		/// <summary>
		/// Gives default when the context was built without a provider; otherwise an unregistered T
		/// throws from GetRequiredService.
		/// </summary>
		public T GetService<T>()
		{
			if (provider == null)
			{
				return default;
			}

			return provider.GetRequiredService<T>();
		}
	}
}
