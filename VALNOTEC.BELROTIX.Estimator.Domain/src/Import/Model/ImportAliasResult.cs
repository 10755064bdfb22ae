using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a container for resource aliases import operation
    /// </summary>
    public sealed class ImportAliasResult
    {
        /// <summary>
        /// Specialized factory used to build instances of alias import result container
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Builds an instance of result container for a successfully import resource alias
            /// </summary>
            /// <param name="success">The resource alias succesfully imported</param>
            /// <returns>The result container for successfully import resource alias</returns>
            public static ImportAliasResult Success(ResourceAlias success)
            {
                // Only Success is set here, so Skipped, Failed and Reason stay null; callers tell
                // a success apart by a non-null Success.
                return new ImportAliasResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped resource alias
            /// </summary>
            /// <param name="skipped">The skipped resource alias information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped resource alias</returns>
            public static ImportAliasResult Skip(AliasInfo skipped, string reason)
            {
                // Failed is passed as null so that, for a skip, only Skipped and Reason carry
                // values and the outcome cannot be read as a failure.
                return new ImportAliasResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed resource alias
            /// </summary>
            /// <param name="failed">The failed resource alias information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed resource alias</returns>
            public static ImportAliasResult Fail(AliasInfo failed, string reason)
            {
                // Skipped is passed as null so that exactly one of Skipped or Failed is non-null
                // for a non-success outcome.
                return new ImportAliasResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportAliasResult(ResourceAlias success)
        {
            // The three factories fix which property is non-null: Success alone, Skipped with
            // Reason, or Failed with Reason.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportAliasResult(AliasInfo skipped, AliasInfo failed, string reason)
        {
            // The reason is shared between skip and fail, so whether Skipped or Failed is non-null
            // is what says which of the two happened.
            this.Skipped = skipped;
            this.Failed = failed;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the imported resource alias
        /// </summary>
        public ResourceAlias Success { get; private set; }
        /// <summary>
        /// Gets the resource alias information that cannot be imported
        /// </summary>
        public AliasInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the resource alias information that caused a failure during imported
        /// </summary>
        public AliasInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
