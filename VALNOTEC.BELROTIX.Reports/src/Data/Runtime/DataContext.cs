using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	/// <summary>
	/// Default data context implementation 
	/// </summary>
	public class DataContext : IDataContext
	{
		/// <summary>
		/// The parameters defined in the context
		/// </summary>
		protected readonly Dictionary<string, RuntimeReportParameter> parameters;

		/// <summary>
		/// Contextual data
		/// </summary>
		protected readonly Dictionary<string, object> contextualData;

		/// <summary>
		/// Contextual settings
		/// </summary>
		protected readonly Dictionary<string, string> contextSettings;

		private RuntimeDataSource dataSource;

		public DataContext(ReportModel model, IEnumerable<RuntimeReportParameter> parameters, Dictionary<string, string> contextSettings)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			// Duplicate parameter names make ToDictionary throw.
			this.parameters = parameters.ToDictionary(p => p.Name);
			ReportModel = model;
			// Missing settings become an empty map, so lookups return null instead of failing.
			this.contextSettings = contextSettings ?? new Dictionary<string, string>();
			this.dataSource = null;
			contextualData = new Dictionary<string, object>();
		}

		/// <summary>
		/// Model related with the context
		/// </summary>
		public ReportModel ReportModel { get; }

		/// <summary>
		/// Returns a report parameter by name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public RuntimeReportParameter GetParameter(string name)
		{
			// Unknown names give null rather than throwing.
			if (parameters.ContainsKey(name))
			{
				return parameters[name];
			}

			return null;
		}

		/// <summary>
		/// Retrieved passed contextSettings by key
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetSetting(string name)
		{
			if (contextSettings.ContainsKey(name))
			{
				return contextSettings[name];
			}
			return null;
		}

		/// <summary>
		/// Assign current context data source
		/// </summary>
		/// <param name="source"></param>
		public void SetDataSource(RuntimeDataSource source)
		{
			// The data source can be replaced but never cleared.
			dataSource = source ?? throw new ArgumentNullException(nameof(source));
		}

		/// <summary>
		/// Retrieve current data source of a context
		/// </summary>
		/// <returns></returns>
		public RuntimeDataSource GetDataSource()
		{
			// Reading before SetDataSource throws.
			if (dataSource == null)
			{
				throw new InvalidOperationException();
			}

			return dataSource;
		}

		/// <summary>
		/// Store contextual data using <paramref name="name"/> as a key
		/// </summary>
		/// <param name="name"></param>
		/// <param name="data"></param>
		public void AddContextData(string name, object data)
		{
			// Setting an existing name replaces its data.
			contextualData[name] = data;
		}

		/// <summary>
		/// Retrieves contextual data using <paramref name="name"/> as a key, null if not found
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object GetContextData(string name)
		{
			if (contextualData.TryGetValue(name, out object data))
			{
				return data;
			}

			return null;
		}
	}
}
