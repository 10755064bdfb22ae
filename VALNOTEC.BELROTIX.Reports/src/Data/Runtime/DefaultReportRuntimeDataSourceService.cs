/*
 * Builds a DataSource for a report model in a fixed order. First the model's named context data
 * loaders run, and their results go into the data context. Then the model's data reader reads the
 * data with that context, an empty result is rejected, and field calculations run on the loaded
 * data. The result is then wrapped. The string overload looks the model up in the model store
 * first. Context data is stored before reading, so the reader and the calculations see it through
 * the same context.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Model;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
	public class DefaultReportRuntimeDataSourceService : IReportRuntimeDataSourceService
	{
		private readonly IReportModelStore modelStore;
		private readonly IDataContextCreator contextCreator;
		private readonly IDataLoaderStore dataLoaderStore;

		public DefaultReportRuntimeDataSourceService(
			IReportModelStore modelStore,
			IDataContextCreator contextCreator,
			IDataLoaderStore dataLoaderStore
		)
		{
			this.modelStore = modelStore ?? throw new ArgumentNullException(nameof(modelStore));
			this.contextCreator = contextCreator ?? throw new ArgumentNullException(nameof(contextCreator));
			this.dataLoaderStore = dataLoaderStore ?? throw new ArgumentNullException(nameof(dataLoaderStore));
		}

		public async Task<DataSource> CreateDataSource(ReportModel model, IDataContext dataContext)
		{
			if (dataContext == null)
			{
				throw new ArgumentNullException(nameof(dataContext));
			}

			// Load context data
			await LoadContextData(model, dataContext);

			// Read data from source
			var data = await model.GetDataReader(dataContext).Read(dataContext);

			// An empty read ends the whole build with NoDataToPrintException instead of yielding
			// an empty DataSource.
			if (data.IsEmpty)
			{
				throw new NoDataToPrintException();
			}

			// Calculated fields are filled on the loaded data before it is wrapped, so bound
			// consumers see the final values.
			data.CalculateData(dataContext);

			// Create DataSource from newly loaded data
			return new DataSource(data);
		}

		public async Task<DataSource> CreateDataSource(string modelName, IDataContext dataContext)
		{
			// Get actual report model
			ReportModel model = modelStore.Get(modelName);

			// Whatever modelStore.Get returns is passed on unchanged, and the other overload still
			// rejects a null context.
			return await CreateDataSource(model, dataContext);
		}

		private async Task LoadContextData(ReportModel model, IDataContext dataContext)
		{
			// Get names of related contextual data loaders
			var names = model.GetContextDataLoaders(dataContext);

			// Load data using loaders
			foreach (var name in names)
			{
				var loader = dataLoaderStore.GetDataLoader(name);

				// Names with no registered loader are skipped silently. Loaders run one after
				// another, and each result is stored under the loader's name; the default
				// DataContext overwrites an earlier value with the same name.
				if (loader != null)
				{
					var data = await loader.GetData(dataContext);

					dataContext.AddContextData(name, data);
				}
			}
		}
	}
}
