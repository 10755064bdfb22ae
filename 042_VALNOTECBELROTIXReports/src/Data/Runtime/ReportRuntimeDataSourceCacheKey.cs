/*
 * Identifies a cached data source by report name and data source name, and is used as a dictionary
 * key by the cache. Equality compares both names through StringUtils.IsMatch.
 */
using System;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class ReportRuntimeDataSourceCacheKey: IEquatable<ReportRuntimeDataSourceCacheKey>
	{
		public ReportRuntimeDataSourceCacheKey(string reportName, string dataSourceName)
		{
			// Both names are required, so GetHashCode and ToString never work on null names.
			ReportName = reportName ?? throw new ArgumentNullException(nameof(reportName));
			DataSourceName = dataSourceName ?? throw new ArgumentNullException(nameof(dataSourceName));
		}

		public string ReportName { get; }
		public string DataSourceName { get; }

		public bool Equals(ReportRuntimeDataSourceCacheKey other)
		{
			return other != null && StringUtils.IsMatch(ReportName, other.ReportName) && StringUtils.IsMatch(DataSourceName, other.DataSourceName);
		}

		public override bool Equals(object obj) => Equals(obj as ReportRuntimeDataSourceCacheKey);

		public override int GetHashCode()
		{
			// The hash combines the hash codes of both names.
			return HashHelper.Combine(ReportName.GetHashCode(), DataSourceName.GetHashCode());
		}

		/// <summary>
		/// Formats as "report:source", for example "Sales:Orders".
		/// </summary>
		public override string ToString() => $"{ReportName}:{DataSourceName}";
	}
}
