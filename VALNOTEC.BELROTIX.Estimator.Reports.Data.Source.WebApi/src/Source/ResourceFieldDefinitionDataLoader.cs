/*
 * Loads the selected proposal's resource field definitions; its loader name is the same string as
 * the key DataUtils.GetResourceFields reads from the runtime context.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ResourceFieldDefinition")]
    public class ResourceFieldDefinitionDataLoader : WebApiDataLoader<IEnumerable<ResourceField>>
    {
        protected override string Path => "/api/Report/getProposalResourceFields/";

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
