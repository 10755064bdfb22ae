/*
 * Reports whether a travel estimate duplicates another. The parameterless constructor means no
 * duplicate, while the other stores the conflicting estimate, whose task and travel are then named
 * in the reason text.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class TravelEstimateVerification
    {
        private TravelEstimate duplicatedEstimate;

        public TravelEstimateVerification()
        {
        }

        public TravelEstimateVerification(TravelEstimate duplicatedEstimate)
        {
            this.duplicatedEstimate = duplicatedEstimate;
        }

        /// <summary>
        /// A null estimate means no duplicate, so passing null to the second constructor also gives
        /// the success reason.
        /// </summary>
        public bool IsDuplicated => this.duplicatedEstimate != null;

        public string GetReason()
        {
            if (!this.IsDuplicated)
            {
                return "Success";
            }

            return $"Estimate with task '{this.duplicatedEstimate.Task}' and travel '{this.duplicatedEstimate.Travel}' is duplicated.";
        }
    }
}
