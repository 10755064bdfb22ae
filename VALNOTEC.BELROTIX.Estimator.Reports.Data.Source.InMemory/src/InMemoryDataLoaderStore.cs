/*
 * A loader store that ignores the supplied provider and always gives the base class its own
 * assembly, the one holding these in-memory loaders.
 */
using System.Reflection;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    public sealed class InMemoryDataLoaderStore : DefaultDataLoaderStore
    {
        public InMemoryDataLoaderStore(ITargetAssemblyProvider provider) : base(provider)
        {
        }

        protected override Assembly GetTargetAssembmly(ITargetAssemblyProvider assemblyProvider)
        {
            return this.GetType().Assembly;
        }
    }
}
