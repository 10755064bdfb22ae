/*
 * Reader store that points the base DefaultDataGroupReaderStore at the assembly holding this
 * class.
 */
using System.Reflection;
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data
{
    public class DataGroupReaderStore : DefaultDataGroupReaderStore
    {
        public DataGroupReaderStore(ITargetAssemblyProvider provider)
            :base(provider)
        { }

        /// <summary>
        /// The provider argument is ignored, and the result is always the assembly that contains
        /// DataGroupReaderStore.
        /// </summary>
        protected override Assembly GetTargetAssembmly(ITargetAssemblyProvider assemblyProvider)
        {
            return typeof(DataGroupReaderStore).Assembly;
        }
    }
}
