/*
 * Loader store whose target assembly is always the one that holds this class and the loaders
 * above; the provider is passed to the base but ignored by the override.
 */
using System.Reflection;
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    public sealed class WebApiDataLoaderStore : DefaultDataLoaderStore
    {
        public WebApiDataLoaderStore(ITargetAssemblyProvider provider) : base(provider)
        {
        }

        protected override Assembly GetTargetAssembmly(ITargetAssemblyProvider assemblyProvider)
        {
            return typeof(WebApiDataLoaderStore).Assembly;
        }
    }
}
