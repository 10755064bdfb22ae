namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using DevExpress.DataAccess.ObjectBinding;
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Data;
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Model;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides parameter configurator's context, use to help config parmaeter easier.
    /// </summary>
    public sealed class ParameterConfigurationContext
    {
        private readonly IReportRuntimeDataSourceService dataSourceProvider;
        private readonly IDataLoaderStore dataLoaderStore;

        /// <summary>
        /// Creates a new <see cref="ParameterConfigurationContext"/> from a set of parameters.
        /// </summary>
        public static ParameterConfigurationContext Create(
            Dictionary<string, ObjectDataSource> sources,
            XtraReport report,
            ReportModel model,
            IDataContext dataContext,
            IReportRuntimeDataSourceService dataSourceProvider,
            IDataLoaderStore dataLoaderStore)
        {
            return new ParameterConfigurationContext(sources, report, model, dataContext, dataSourceProvider, dataLoaderStore);
        }

        private ParameterConfigurationContext(
            Dictionary<string, ObjectDataSource> sources,
            XtraReport report,
            ReportModel model,
            IDataContext dataContext,
            IReportRuntimeDataSourceService dataSourceProvider,
            IDataLoaderStore dataLoaderStore)
        {
            this.Sources = sources ?? throw new ArgumentNullException(nameof(sources));
            this.Report = report ?? throw new ArgumentNullException(nameof(report));
            this.Model = model ?? throw new ArgumentNullException(nameof(model));
            this.DataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
            this.dataSourceProvider = dataSourceProvider ?? throw new ArgumentNullException(nameof(dataSourceProvider));
            this.dataLoaderStore = dataLoaderStore ?? throw new ArgumentNullException(nameof(dataLoaderStore));
        }

        /// <summary>
        /// Gets a data sources dictionary with source name as key and data source as value.
        /// </summary>
        public Dictionary<string, ObjectDataSource> Sources { get; }

        /// <summary>
        /// Gets a report instance.
        /// </summary>
        public XtraReport Report { get; }

        /// <summary>
        /// Gets or sets a report model.
        /// </summary>
        public ReportModel Model { get; set; }

        /// <summary>
        /// Gets a data context instance.
        /// </summary>
        public IDataContext DataContext { get; }

        /// <summary>
        /// Gets a report datasource by name.
        /// </summary>
        /// <param name="dataSourceName">A name of the report datasource to get.</param>
        /// <returns>
        /// A <see cref="DataSource"/> instance with matched name.
        /// </returns>
        public async Task<DataSource> GetDataSource(string dataSourceName)
        {
            // Data is cached in the data context by name, so data sources and loaders share one
            // key space and a loader result can hide a data source of the same name.
            var data = this.DataContext.GetContextData(dataSourceName);
            if (data != null)
            {
                // If the cached object under this name is not a DataSource, null is returned and
                // the provider is not asked again.
                return data as DataSource;
            }

            // A null result is stored as well, but is treated as missing on the next call and
            // fetched again.
            data = await this.dataSourceProvider.CreateDataSource(dataSourceName, this.DataContext);
            this.DataContext.AddContextData(dataSourceName, data);

            return data as DataSource;
        }

        /// <summary>
        /// Gets data with loader's name.
        /// </summary>
        /// <param name="loaderName">A loader name.</param>
        /// <returns>
        /// An object's instance with mathed specified name. Otherwise, returns null.
        /// </returns>
        public async Task<object> GetData(string loaderName)
        {
            var data = this.DataContext.GetContextData(loaderName);
            if (data != null)
            {
                return data;
            }

            // The loader from GetDataLoader is used without a null check, so an unknown loader
            // name fails here.
            data = await this.dataLoaderStore.GetDataLoader(loaderName).GetData(this.DataContext);
            this.DataContext.AddContextData(loaderName, data);

            return data;
        }

        /// <summary>
        /// Gets data with loader's name.
        /// </summary>
        /// <typeparam name="T">
        ///     A type of the data to get.
        /// </typeparam>
        /// <param name="loaderName">A loader name.</param>
        /// <returns>
        /// An object's instance with mathed specified name and type. Otherwise, returns default value.
        /// </returns>
        public async Task<T> GetData<T>(string loaderName) where T : class
        {
            // Returns null when the data is missing or is not of type T.
            return await this.GetData(loaderName) as T;
        }
    }
}
