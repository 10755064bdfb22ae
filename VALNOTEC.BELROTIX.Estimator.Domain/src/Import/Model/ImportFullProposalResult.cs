using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a result for import full proposal operation
    /// </summary>
    public sealed class ImportFullProposalResult
    {
        /// <summary>
        /// Initializes a new instance of import full proposal result
        /// </summary>        
        public ImportFullProposalResult()
        {
            // The recorder and all three package collections start empty; Id and ProposalId stay
            // Guid.Empty until set.
            this.Recorder = new EventRecorder();
            this.Succeeded = new ImportFullProposalPackageCollection();
            // A package with exceptions goes into its own collection, apart from Succeeded and
            // Failed.
            this.WithExceptions = new ImportFullProposalPackageCollection();
            this.Failed = new ImportFullProposalPackageCollection();
        }
        /// <summary>
        /// Gets the identifier of entity used in the import process
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Gets the identifier of proposal
        /// </summary>
        public Guid ProposalId { get; set; }
        /// <summary>
        /// Gets the recorder used in the import process
        /// </summary>
        public EventRecorder Recorder { get; private set; }
        /// <summary>
        /// Gets the collection of package imported with success
        /// </summary>
        public ImportFullProposalPackageCollection Succeeded { get; private set; }
        /// <summary>
        /// Gets the collection of package imported with exceptions
        /// </summary>
        public ImportFullProposalPackageCollection WithExceptions { get; private set; }
        /// <summary>
        /// Gets the collection of packages imported with failures
        /// </summary>
        public ImportFullProposalPackageCollection Failed { get; private set; }
    }
}
