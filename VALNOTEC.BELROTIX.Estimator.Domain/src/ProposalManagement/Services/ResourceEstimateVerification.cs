/*
 * Result of a duplicate check on a resource estimate: the parameterless constructor means no
 * duplicate, while the other keeps the duplicated estimate plus task and alias names for the
 * message.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using Estimator.Domain.ProposalManagement.Model;

    public sealed class ResourceEstimateVerification
    {
        private ResourceEstimate duplicatedEstimate;
        private string task;
        private string alias;


        public ResourceEstimateVerification() {}

        public ResourceEstimateVerification(ResourceEstimate duplicatedEstimate, string task, string alias)
        {
            this.duplicatedEstimate = duplicatedEstimate;
            this.task = task;
            this.alias = alias;
        }


        /// <summary>
        /// Duplication depends only on whether an estimate was stored, so passing null to the
        /// three-argument constructor also reads as not duplicated.
        /// </summary>
        public bool IsDuplicated => duplicatedEstimate != null;

        
        public string GetReason()
        {
            if (!IsDuplicated)
            {
                return "Success";
            }

            return $"Estimate with task '{task}' and resource alias '{alias}' is duplicated.";
        }
    }

    
}
