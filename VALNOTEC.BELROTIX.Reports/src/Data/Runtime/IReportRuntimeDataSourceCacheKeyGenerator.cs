/*
 * Builds the cache key for one report's named data source.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IReportRuntimeDataSourceCacheKeyGenerator {

        ReportRuntimeDataSourceCacheKey GenerateKey(string reportName, string dataSourceName);

    }

}
