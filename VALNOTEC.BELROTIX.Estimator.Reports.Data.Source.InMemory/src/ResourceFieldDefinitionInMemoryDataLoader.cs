using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The sample proposal defines no resource fields of its own, so only the built-in resource
    /// fields are offered for grouping.
    /// </summary>
    [DataLoaderName("ResourceFieldDefinition")]
    public class ResourceFieldDefinitionInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ResourceField>>
    {
        protected override Task<IEnumerable<ResourceField>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            return System.Threading.Tasks.Task.FromResult(Enumerable.Empty<ResourceField>());
        }
    }
}
