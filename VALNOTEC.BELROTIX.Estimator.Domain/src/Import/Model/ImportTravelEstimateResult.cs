/*
 * Models the outcome of importing one travel estimate. A success carries the created
 * TravelEstimate, while a skip or a failure carries the source ITravelEstimateInfo and a reason.
 * Each factory method fills one slot and leaves the others null, so callers check which property
 * is non-null to learn the outcome.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportTravelEstimateResult
    {
        private ImportTravelEstimateResult(TravelEstimate success)
        {
            Success = success;
        }

        /// <summary>
        /// Shared by Skip and Fail. Skip passes null for failed, and Fail passes null for skipped.
        /// </summary>
        private ImportTravelEstimateResult(ITravelEstimateInfo skipped, ITravelEstimateInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public TravelEstimate Success { get; private set; }

        public ITravelEstimateInfo Skipped { get; private set; }

        public ITravelEstimateInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportTravelEstimateResult Success(TravelEstimate success)
            {
                return new ImportTravelEstimateResult(success);
            }

            public static ImportTravelEstimateResult Skip(ITravelEstimateInfo skipped, string reason)
            {
                return new ImportTravelEstimateResult(skipped, null, reason);
            }

            public static ImportTravelEstimateResult Fail(ITravelEstimateInfo failed, string reason)
            {
                return new ImportTravelEstimateResult(null, failed, reason);
            }
        }
    }
}
