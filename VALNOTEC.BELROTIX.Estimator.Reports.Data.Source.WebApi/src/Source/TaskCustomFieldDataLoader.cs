/*
 * Loads task custom fields for the selected proposal from the task grouping elements path, under
 * the name TaskCustomFieldList, which differs from the TaskCustomFieldDefinition loader of the
 * same model type.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("TaskCustomFieldList")]
    public class TaskCustomFieldDataLoader : WebApiDataLoader<IEnumerable<TaskCustomField>>
    {
        protected override string Path => "/api/Report/getTaskGroupingElements/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
