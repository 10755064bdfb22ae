namespace VALNOTEC.BELROTIX.Reports.Data
{
    using DevExpress.Data.Filtering;
    using DevExpress.Data.Filtering.Exceptions;
    using DevExpress.Data.Filtering.Helpers;
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Data.Schema;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Provides default report filtering service.
    /// </summary>
    public class DefaultReportDataFilteringService : IReportDataFilteringService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportDataFilteringService"/> class.
        /// </summary>
        public DefaultReportDataFilteringService()
        {
        }

        /// <summary>
        /// Filter datasource
        /// </summary>
        /// <param name="report">
        /// A report instance.
        /// </param>
        /// <param name="dataSource">
        /// A report datasource instance.
        /// </param>
        /// <param name="dataContext">
        /// A data context instance.
        /// </param>
        public void FilterDataSource(XtraReport report, DataSource dataSource, IDataContext dataContext)
        {
            var filter = this.GetFilterExpression(report, dataContext);
            var target = this.GetTarget(report, dataContext);
            this.FilterDataSourceCore(report, dataSource, filter, target);
        }

        /// <summary>
        /// Gets filter expression.
        /// </summary>
        /// <param name="report">
        /// A report insatane.
        /// </param>
        /// <param name="dataContext">
        ///  A data context instance.
        /// </param>
        /// <returns>
        ///  A value of <see cref="string"/> contains a filter expression.
        /// </returns>
        protected virtual string GetFilterExpression(XtraReport report, IDataContext dataContext)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets a target which contains data to filter.
        /// </summary>
        /// <param name="report">
        /// A report instanace.
        /// </param>
        /// <param name="dataContext">
        /// A data context instance.
        /// </param>
        /// <returns>
        /// A value of <see cref="string"/> contains target data used to filter.
        /// </returns>
        protected virtual string GetTarget(XtraReport report, IDataContext dataContext)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets a report exception for an exception.
        /// </summary>
        /// <param name="source">The source exception</param>
        /// <returns>
        /// A <see cref="ReportException"/> instance that presents filtering exception.
        /// </returns>
        protected virtual ReportException TranslatedException(Exception source)
        {
            return source.GetReportException();
        }

        /// <summary>Filter a datasource.</summary>
        /// <param name="report">A report</param>
        /// <param name="dataSource">A report datasource instance.</param>
        /// <param name="filterExpression">A value of string specifies filter expression.</param>
        /// <param name="target">A value of string specifies target tag to filter.</param>
        protected void FilterDataSourceCore(XtraReport report, DataSource dataSource, string filterExpression, string target)
        {
            // Filtering is skipped quietly when the expression or target is absent, the source is
            // null, or it holds no data; by default both overrides return empty, so nothing is
            // filtered.
            if (!filterExpression.IsPresent() || !target.IsPresent() || dataSource == null || dataSource.Data.IsEmpty)
            {
                return;
            }

            try
            {
                // Parsing first surfaces syntax errors before any data is changed; the parsed
                // result is discarded.
                CriteriaOperator.Parse(filterExpression);
                var properties = dataSource.GetItemProperties(null);
                RuntimeGroupDataCollection filteredData = null;

                // When the report tag matches the target, the top-level rows are filtered;
                // otherwise the first detail report band whose tag matches is used. A null tag
                // throws here.
                if (report.Tag.ToString().IsMatch(target))
                {
                    filteredData = GetFilteredData(properties, dataSource.Data.Data, filterExpression);
                    dataSource.Data.SetData(filteredData);
                }
                else
                {
                    var dataReports =
                        report
                            .AllControls<DetailReportBand>()
                            .FirstOrDefault(r => r.Tag.ToString().IsMatch(target));

                    if (dataReports == null)
                    {
                        return;
                    }

                    // The band's DataMember names a property of the first row that holds the
                    // nested group collection; only that first row's collection is filtered.
                    var descriptor = properties[dataReports.DataMember];
                    if (descriptor == null)
                    {
                        return;
                    }

                    // Only the first row is read and updated, so nested data in other rows stays
                    // unfiltered.
                    var value = dataSource[0];
                    var groupCollection = descriptor.GetValue(value) as RuntimeGroupDataCollection;
                    var groupProperties = groupCollection.GetItemProperties(null);

                    filteredData = GetFilteredData(groupProperties, groupCollection, filterExpression);
                    descriptor.SetValue(dataSource[0], filteredData);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including NoDataToPrintException, reaches the caller translated
                // as a report exception.
                throw TranslatedException(ex);
            }
        }

        private RuntimeGroupDataCollection GetFilteredData(
            PropertyDescriptorCollection properties,
            RuntimeGroupDataCollection targetData,
            string filterExpression)
        {
            var filtered = new ExpressionEvaluator(properties, filterExpression).Filter(targetData);
            // An empty filter result is treated as an error instead of yielding an empty report.
            if (filtered.Count == 0)
            {
                throw new NoDataToPrintException();
            }

            return this.CreateDataCollection(filtered, targetData.Group);
        }

        private RuntimeGroupDataCollection CreateDataCollection(ICollection filteredData, DataGroup group)
        {
            // Each filtered item is cast to RuntimeGroupData; any other item type throws
            // InvalidCastException.
            var groupDataList = new List<RuntimeGroupData>(filteredData.Cast<RuntimeGroupData>());
            return new RuntimeGroupDataCollection(group, groupDataList);
        }

        private DataSource CreateFilteredDataSource(RuntimeGroupDataCollection filteredCollection, DataSourceStructure structure)
        {
            var runtimeDataSource = new RuntimeDataSource(structure);
            runtimeDataSource.SetData(filteredCollection);
            return new DataSource(runtimeDataSource);
        }
    }
}
