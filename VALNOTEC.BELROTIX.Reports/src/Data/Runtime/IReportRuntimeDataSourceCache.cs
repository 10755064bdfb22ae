/*
 * Keeps built data sources under keys made from report and data source names.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IReportRuntimeDataSourceCache {

        void Store(ReportRuntimeDataSourceCacheKey key, DataSource item);

        DataSource Retrieve(ReportRuntimeDataSourceCacheKey key);

        bool Contains(ReportRuntimeDataSourceCacheKey key);

    }

}
