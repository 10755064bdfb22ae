/*
 * Loads the selected proposal's task custom field definitions. The loader name equals the key
 * DataUtils.GetTaskCustomFields reads, and the model type is shared with
 * TaskCustomFieldDataLoader.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("TaskCustomFieldDefinition")]
    public class TaskCustomFieldDefinitionDataLoader : WebApiDataLoader<IEnumerable<TaskCustomField>>
    {
        protected override string Path => "/api/Report/getProposalTaskCustomFields/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
