using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a container for travels import operation
    /// </summary>
    public sealed class ImportFullProposalTravelResult
    {
        /// <summary>
        /// Specialized factory used to build instances of travel import result container
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Builds an instance of result container for a successfully import travel
            /// </summary>
            /// <param name="success">The travel succesfully imported</param>
            /// <returns>The result container for successfully import travel</returns>
            public static ImportFullProposalTravelResult Success(Travel success)
            {
                // Only Success is set; the skip and fail fields stay null for an imported travel.
                return new ImportFullProposalTravelResult(success);
            }
            /// <summary>
            /// Builds an instance of result container for a skipped travel
            /// </summary>
            /// <param name="skipped">The skipped travel information</param>
            /// <param name="reason">The reason of skipping</param>
            /// <returns>The result container for skipped travel</returns>
            public static ImportFullProposalTravelResult Skip(ImportFullProposalTravelInfo skipped, string reason)
            {
                // Failed is null so that a skipped travel is known by a non-null Skipped.
                return new ImportFullProposalTravelResult(skipped, null, reason);
            }
            /// <summary>
            /// Builds an instance of result container for a failed travel
            /// </summary>
            /// <param name="failed">The failed travel information</param>
            /// <param name="reason">The reason of failure</param>
            /// <returns>The result container for failed travel</returns>
            public static ImportFullProposalTravelResult Fail(ImportFullProposalTravelInfo failed, string reason)
            {
                // Skipped is null so that a failed travel is known by a non-null Failed.
                return new ImportFullProposalTravelResult(null, failed, reason);
            }
        }
        /// <summary>
        /// Initializes a new instance of result container for success operation
        /// </summary>        
        private ImportFullProposalTravelResult(Travel success)
        {
            // Private constructor; Factory keeps one outcome per instance.
            this.Success = success;
        }
        /// <summary>
        /// Initializes a new instance of result container for skip or fail operation
        /// </summary>        
        private ImportFullProposalTravelResult(ImportFullProposalTravelInfo skipped, ImportFullProposalTravelInfo failed, string reason)
        {
            // Reason is the same field for both skip and fail; the non-null info property tells
            // them apart.
            this.Skipped = skipped;
            this.Failed = failed;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the imported travel 
        /// </summary>
        public Travel Success { get; private set; }
        /// <summary>
        /// Gets the travel information that cannot be imported
        /// </summary>
        public ImportFullProposalTravelInfo Skipped { get; private set; }
        /// <summary>
        /// Gets the travel information that caused a failure during imported
        /// </summary>
        public ImportFullProposalTravelInfo Failed { get; private set; }
        /// <summary>
        /// Gets the reason of skip or fail
        /// </summary>
        public string Reason { get; private set; }
    }
}
