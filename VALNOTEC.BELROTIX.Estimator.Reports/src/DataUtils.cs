using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports
{
    using DevExpress.Data;
    using ObjectDataSource = DevExpress.DataAccess.ObjectBinding.ObjectDataSource;
    using DevExpress.XtraReports.UI;
    using DevExpress.XtraReports.Parameters;

    /// <summary>
    /// Utilities for the data source
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Gets the run time data source from the specified report
        /// </summary>
        /// <param name="report">Report to get the data source from</param>
        /// <returns>The runtime data source wrapped by the report</returns>
        public static RuntimeDataSource? GetRunTimeData(this XtraReport report)
        {
            // Yields null unless the report is bound through an ObjectDataSource whose inner
            // source is the runtime DataSource type, so callers must handle null.
            if (report?.DataSource is not ObjectDataSource ds) return null;
            if (ds.DataSource is not VALNOTEC.BELROTIX.Reports.Data.Runtime.DataSource source) return null;
            return source.Data;
        }

        /// <summary>
        /// Gets the run time data source from the specified parameter
        /// </summary>
        /// <param name="source">Parameter to get the data source from</param>
        /// <returns>The runtime data source wrapped by the parameter</returns>
        public static RuntimeDataSource? GetRunTimeData(this IParameter source)
        {
            // Yields null for any parameter that is not a concrete Parameter with dynamic list
            // look-up settings backed by the runtime DataSource.
            if (source is not Parameter p) return null;
            if (p.LookUpSettings is not DynamicListLookUpSettings dl) return null;
            if (dl.DataSource is not VALNOTEC.BELROTIX.Reports.Data.Runtime.DataSource ds) return null;
            return ds.Data;
        }

        /// <summary>
        /// True when any name in DataConsts.DataFields matches the string under IsMatch; an empty
        /// field list would always yield false.
        /// </summary>
        public static bool IsDataField(this string source) =>
            System.Linq.Enumerable.Any<string>(DataConsts.DataFields, (f) => f.IsMatch(source));
        
        /// <summary>
        /// Same test against the significant set, which leaves out AverageEquivalentHeads.
        /// </summary>
        public static bool IsSignificantDataField(this string source)
            => System.Linq.Enumerable.Any<string>(DataConsts.SignificantDataFields, (f) => f.IsMatch(source));

    }
}
