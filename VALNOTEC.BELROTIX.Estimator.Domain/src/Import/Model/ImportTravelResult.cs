/*
 * Models the outcome of importing one travel item. A success carries the created Travel, while a
 * skip or a failure carries the source TravelInfo and a reason. Each factory method fills one slot
 * and leaves the others null, so the non-null property identifies the outcome.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportTravelResult
    {
        private ImportTravelResult(Travel success)
        {
            Success = success;
        }

        /// <summary>
        /// Shared by Skip and Fail. The null slot tells the two apart.
        /// </summary>
        private ImportTravelResult(TravelInfo skipped, TravelInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public Travel Success { get; private set; }

        public TravelInfo Skipped { get; private set; }

        public TravelInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportTravelResult Success(Travel success)
            {
                return new ImportTravelResult(success);
            }

            public static ImportTravelResult Skip(TravelInfo skipped, string reason)
            {
                return new ImportTravelResult(skipped, null, reason);
            }

            public static ImportTravelResult Fail(TravelInfo failed, string reason)
            {
                return new ImportTravelResult(null, failed, reason);
            }
        }
    }
}
