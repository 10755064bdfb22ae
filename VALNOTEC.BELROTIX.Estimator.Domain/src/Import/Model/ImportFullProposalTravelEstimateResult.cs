using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a container for estimate travel import operation
    /// </summary>
    public sealed class ImportFullProposalTravelEstimateResult
    {
        /// <summary>
        /// Specialized factory used to build instances of estimate travel import result container
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Builds an instance of result container for a successfully import travel estimate
            /// </summary>
            /// <param name="success">The travel estimate succesfully imported</param>
            /// <returns>The result container for successfully import travel estimate</returns>
            public static ImportFullProposalTravelEstimateResult Success(TravelEstimate success)
            {
                // Only Success is set; Skipped, Failed and Reason stay null for a successful
                // travel estimate.
                return new ImportFullProposalTravelEstimateResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped travel estimate
            /// </summary>
            /// <param name="skipped">The skipped travel estimate information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped travel estimate</returns>
            public static ImportFullProposalTravelEstimateResult Skip(IImportFullProposalTravelEstimateInfo skipped, string reason)
            {
                // Failed is null so that a skipped travel estimate is known by a non-null Skipped
                // with its Reason.
                return new ImportFullProposalTravelEstimateResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed travel estimate
            /// </summary>
            /// <param name="failed">The failed travel estimate information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed travel estimate</returns>
            public static ImportFullProposalTravelEstimateResult Fail(IImportFullProposalTravelEstimateInfo failed, string reason)
            {
                // Skipped is null so that a failed travel estimate is known by a non-null Failed
                // with its Reason.
                return new ImportFullProposalTravelEstimateResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportFullProposalTravelEstimateResult(TravelEstimate success)
        {
            // Reachable only from Factory, so each instance holds exactly one outcome.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportFullProposalTravelEstimateResult(IImportFullProposalTravelEstimateInfo skipped, IImportFullProposalTravelEstimateInfo failed, string reason)
        {
            // At most one of skipped or failed is non-null, and Reason belongs to whichever it is.
            this.Skipped = skipped;
            this.Failed = failed;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the imported travel estimate
        /// </summary>
        public TravelEstimate Success { get; private set; }
        /// <summary>
        /// Gets the travel estimate  information that cannot be imported
        /// </summary>
        public IImportFullProposalTravelEstimateInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the travel estimate information that caused a failure during imported
        /// </summary>
        public IImportFullProposalTravelEstimateInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
