/*
 * Extension methods read two lists of field definitions from a report runtime context, and return
 * null when the context itself is null.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data
{
    public static partial class DataUtils
    {
        public static IEnumerable<ResourceField> GetResourceFields(this EstimatorDataRuntimeContext context)
        {
            // This key is the same string as the DataLoaderName of
            // ResourceFieldDefinitionDataLoader.
            return context?.GetContextData<IEnumerable<ResourceField>>("ResourceFieldDefinition");
        }

        public static IEnumerable<TaskCustomField> GetTaskCustomFields(this EstimatorDataRuntimeContext context)
        {
            // This key is the same string as the DataLoaderName of
            // TaskCustomFieldDefinitionDataLoader.
            return context?.GetContextData<IEnumerable<TaskCustomField>>("TaskCustomFieldDefinition");
        }
    }
}
