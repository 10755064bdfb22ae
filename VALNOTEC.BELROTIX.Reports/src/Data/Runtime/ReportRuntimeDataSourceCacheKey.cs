/*
 * Identifies a cached data source by report name plus data source name, and both must be non-null.
 * The key is used in a hash-based cache, so Equals and GetHashCode must agree. Keys equal under
 * StringUtils.IsMatch have to produce the same case-insensitive hash for lookups to succeed.
 */
using System;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class ReportRuntimeDataSourceCacheKey: IEquatable<ReportRuntimeDataSourceCacheKey>
	{
		public ReportRuntimeDataSourceCacheKey(string reportName, string dataSourceName)
		{
			ReportName = reportName ?? throw new ArgumentNullException(nameof(reportName));
			DataSourceName = dataSourceName ?? throw new ArgumentNullException(nameof(dataSourceName));
		}

		public string ReportName { get; }
		public string DataSourceName { get; }

		public bool Equals(ReportRuntimeDataSourceCacheKey other)
		{
			// Equality goes through StringUtils.IsMatch; the hash ignores letter case so that
			// keys differing only in case land in the same hash bucket.
			return other != null && StringUtils.IsMatch(ReportName, other.ReportName) && StringUtils.IsMatch(DataSourceName, other.DataSourceName);
		}

		public override bool Equals(object obj) => Equals(obj as ReportRuntimeDataSourceCacheKey);

		public override int GetHashCode()
		{
			return HashHelper.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(ReportName), StringComparer.OrdinalIgnoreCase.GetHashCode(DataSourceName));
		}

		/// <summary>
		/// Formats as report and source joined by a colon; for example, "Sales:Orders".
		/// </summary>
		public override string ToString() => $"{ReportName}:{DataSourceName}";
	}
}
