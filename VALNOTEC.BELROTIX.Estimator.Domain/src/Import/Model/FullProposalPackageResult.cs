using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a generic full proposal package result
    /// </summary>
    public abstract class FullProposalPackageResult
    {
        /// <summary>
        /// Initializes a new instance of package result for failed package
        /// </summary>
        /// <param name="package">The failed package</param>
        protected FullProposalPackageResult(ImportFullProposalPackage package)
        {
            // Used for failed packages, so Reason stays null here.
            this.Package = package;
        }
        /// <summary>
        /// Initializes a new instance of package result for skipped package
        /// </summary>
        /// <param name="package">The skipped package</param>
        /// <param name="reason">The reason of skipped</param>
        protected FullProposalPackageResult(ImportFullProposalPackage package, string reason)
        {
            // Used for skipped packages, where Reason explains the skip.
            this.Package = package;
            this.Reason = reason;
        }
        /// <summary>
        /// Gets the package of this result
        /// </summary>
        public ImportFullProposalPackage Package
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the reason of result
        /// </summary>
        public string Reason
        {
            get;
            private set;
        }
    }
}
