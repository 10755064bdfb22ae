/*
 * Base for data loaders that produce a typed model from the estimator context, with GetData
 * adapting the untyped loader interface to the typed GetDataCore.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Reports.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public abstract class EstimatorDataLoader<TDataModel> : IDataLoader
	{
		protected abstract Task<TDataModel> GetDataCore(EstimatorDataRuntimeContext context);

		public async Task<object> GetData(IDataContext context)
		{
			var estimatorContext = context as EstimatorDataRuntimeContext;

			return await GetDataCore(estimatorContext);
		}

		/// <summary>
		/// Runs a freshly created loader of type TLoader on the same context and casts its untyped
		/// result to TModel, so a mismatched result type throws InvalidCastException.
		/// </summary>
		protected async Task<TModel> LoadData<TModel, TLoader>(EstimatorDataRuntimeContext context)
				where TLoader : IDataLoader, new()
		{
			var loader = new TLoader();
			var loaderContext = context;
			var loaderData = await loader.GetData(loaderContext);

			return (TModel)loaderData;
		}

	}
}
