/*
 * Builds a cache key straight from the report name and data source name, without any change to
 * either.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class DefaultReportRuntimeDataSourceCacheKeyGenerator : IReportRuntimeDataSourceCacheKeyGenerator
	{
		public ReportRuntimeDataSourceCacheKey GenerateKey(string reportName, string dataSourceName)
		{
			return new ReportRuntimeDataSourceCacheKey(reportName, dataSourceName);
		}
	}
}
