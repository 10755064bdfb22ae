namespace VALNOTEC.BELROTIX.Reports.Data
{
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;

    /// <summary>
    /// Represents an interface that can filter report datasource.
    /// </summary>
    public interface IReportDataFilteringService
    {
        /// <summary>
        /// Filters a report datasource.
        /// </summary>
        /// <param name="report">
        /// A report that is using.
        /// </param>
        /// <param name="dataSource">A report datasource.</param>
        /// <param name="context">A datacontext use to get information (param value, setting) during filtering.</param>
        void FilterDataSource(XtraReport report, DataSource dataSource, IDataContext context);
    }
}
