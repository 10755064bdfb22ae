/*
 * Reads the selected proposal's id from the context's ProposalSelection guid setting; most loaders
 * here send it as their path parameter.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    public static class Extensions
    {
        public static Guid GetProposalId(this EstimatorDataRuntimeContext context)
        {
            return context.GetGuidSetting("ProposalSelection");
        }
    }
}
