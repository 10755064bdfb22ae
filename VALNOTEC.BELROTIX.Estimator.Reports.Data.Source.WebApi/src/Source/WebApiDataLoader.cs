/*
 * Base for every loader here. A subclass supplies a path and, optionally, a path parameter and a
 * request object. The base then resolves a WebApiClient from the context, performs one authorized
 * GET and deserializes the JSON reply into the model type.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Newtonsoft.Json;
using ReportException = VALNOTEC.BELROTIX.Reports.ReportException;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{    
    public abstract class WebApiDataLoader<TDataModel> : EstimatorDataLoader<TDataModel>
    {
        protected abstract string Path { get; }

        protected override async Task<TDataModel> GetDataCore(EstimatorDataRuntimeContext context)
        {
            // Resolved on each load; with the transient registration, each load gets a new client
            // whose Get sets a bearer token from the token provider.
            var client = context.GetService<WebApiClient>();
            var parameter = GetParameter(context);
            var request = GetRequest(context);

            var data =
                await client.Get<TDataModel>(Path, parameter, request);

            return data;
        }

        /// <summary>
        /// Null produces no query string.
        /// </summary>
        protected virtual object GetRequest(EstimatorDataRuntimeContext context)
        {
            return null;
        }

        /// <summary>
        /// Null leaves the path unchanged.
        /// </summary>
        protected virtual string GetParameter(EstimatorDataRuntimeContext context)
        {
            return null;
        }
    }
}
