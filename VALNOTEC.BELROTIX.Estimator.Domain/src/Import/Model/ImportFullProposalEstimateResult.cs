using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a container for estimate import operation
    /// </summary>
    public sealed class ImportFullProposalEstimateResult
    {
        /// <summary>
        /// Specialized factory used to build instances of estimate import result container
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Builds an instance of result container for a successfully import resource estimate
            /// </summary>
            /// <param name="success">The resource estimate succesfully imported</param>
            /// <returns>The result container for successfully import resource estimate</returns>
            public static ImportFullProposalEstimateResult Success(ResourceEstimate success)
            {
                // Only Success is assigned; the skip and fail fields stay null for a successful
                // full proposal estimate.
                return new ImportFullProposalEstimateResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped resource estimate
            /// </summary>
            /// <param name="skipped">The skipped resource estimate information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped resource estimate</returns>
            public static ImportFullProposalEstimateResult Skip(IImportFullProposalAliasEstimateInfo skipped, string reason)
            {
                // Failed is null so that consumers read a skipped estimate from a non-null Skipped
                // alone.
                return new ImportFullProposalEstimateResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed resource estimate
            /// </summary>
            /// <param name="failed">The failed resource estimate information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed resource estimate</returns>
            public static ImportFullProposalEstimateResult Fail(IImportFullProposalAliasEstimateInfo failed, string reason)
            {
                // Skipped is null so that consumers read a failed estimate from a non-null Failed
                // alone.
                return new ImportFullProposalEstimateResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportFullProposalEstimateResult(ResourceEstimate success)
        {
            // Private constructor; Factory is the only way in, which keeps each instance to a
            // single outcome.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportFullProposalEstimateResult(IImportFullProposalAliasEstimateInfo skipped, IImportFullProposalAliasEstimateInfo failed, string reason)
        {
            // The factories pass null for one of the two info arguments, so Skipped and Failed are
            // never both set.
            this.Skipped = skipped;
            this.Failed = failed;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the imported resource alias estimate
        /// </summary>
        public ResourceEstimate Success { get; private set; }
        /// <summary>
        /// Gets the resource estimate information that cannot be imported
        /// </summary>
        public IImportFullProposalAliasEstimateInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the resource estimate information that caused a failure during imported
        /// </summary>
        public IImportFullProposalAliasEstimateInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
