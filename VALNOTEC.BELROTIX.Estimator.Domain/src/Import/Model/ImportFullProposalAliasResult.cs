using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a container for resource aliases import operation
    /// </summary>
    public sealed class ImportFullProposalAliasResult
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
            public static ImportFullProposalAliasResult Success(ResourceAlias success)
            {
                // Only Success is set; Skipped, Failed and Reason stay null, so a non-null Success
                // marks a success.
                return new ImportFullProposalAliasResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped resource alias
            /// </summary>
            /// <param name="skipped">The skipped resource alias information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped resource alias</returns>
            public static ImportFullProposalAliasResult Skip(ImportFullProposalAliasInfo skipped, string reason)
            {
                // Failed is null here so that a skipped full proposal alias is known by a non-null
                // Skipped together with Reason.
                return new ImportFullProposalAliasResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed resource alias
            /// </summary>
            /// <param name="failed">The failed resource alias information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed resource alias</returns>
            public static ImportFullProposalAliasResult Fail(ImportFullProposalAliasInfo failed, string reason)
            {
                // Skipped is null here so that a failed full proposal alias is known by a non-null
                // Failed together with Reason.
                return new ImportFullProposalAliasResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportFullProposalAliasResult(ResourceAlias success)
        {
            // Construction goes only through Factory, which guarantees that exactly one of
            // Success, Skipped or Failed is filled.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportFullProposalAliasResult(ImportFullProposalAliasInfo skipped, ImportFullProposalAliasInfo failed, string reason)
        {
            // Reason belongs to whichever of Skipped or Failed is non-null; the success
            // constructor never sets it.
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
        public ImportFullProposalAliasInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the resource alias information that caused a failure during imported
        /// </summary>
        public ImportFullProposalAliasInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
