using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Result container for one estimate import, with the same shape as the alias result: exactly
    /// one of Success, Skipped or Failed is set by its factory.
    /// </summary>
    public sealed class ImportEstimateResult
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
            public static ImportEstimateResult Success(ResourceEstimate success)
            {
                // Only Success is assigned; Skipped, Failed and Reason remain null for a
                // successful estimate.
                return new ImportEstimateResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped resource estimate
            /// </summary>
            /// <param name="skipped">The skipped resource estimate information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped resource estimate</returns>
            public static ImportEstimateResult Skip(IAliasEstimateInfo skipped, string reason)
            {
                // Failed is left null so a skipped estimate is told apart from a failed one only
                // by which property holds the information.
                return new ImportEstimateResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed resource estimate
            /// </summary>
            /// <param name="failed">The failed resource estimate information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed resource estimate</returns>
            public static ImportEstimateResult Fail(IAliasEstimateInfo failed, string reason)
            {
                // Skipped is left null; Reason explains the failure and is stored alongside
                // Failed.
                return new ImportEstimateResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportEstimateResult(ResourceEstimate success)
        {
            // The private constructors are reachable only through Factory, which keeps the
            // one-outcome-per-instance rule.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportEstimateResult(IAliasEstimateInfo skipped, IAliasEstimateInfo failed, string reason)
        {
            // One of skipped or failed is always null when the factories are used, so at most one
            // of them is non-null.
            this.Skipped = skipped;
            this.Failed = failed;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the imported resource estimate
        /// </summary>
        public ResourceEstimate Success { get; private set; }
        /// <summary>
        /// Gets the resource estimate information that cannot be imported
        /// </summary>
        public IAliasEstimateInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the resource estimate information that caused a failure during imported
        /// </summary>
        public IAliasEstimateInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
