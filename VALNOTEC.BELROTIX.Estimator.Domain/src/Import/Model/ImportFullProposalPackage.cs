using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a package for import full proposal operation about a single PBS
    /// </summary>
    public sealed class ImportFullProposalPackage
    {
        /// <summary>
        /// Initializes a new instance of package with specified information
        /// </summary>
        /// <param name="pbs">The PBS information</param>
        /// <exception cref="ArgumentNullException">If <paramref name="pbs"/> is null</exception>
        public ImportFullProposalPackage(PBSInfo pbs)
        {
            // A package is built around exactly one PBS; without one there is nothing to attach
            // its aliases, travels, tasks and estimates to.
            if (pbs == null)
            {
                throw new ArgumentNullException("pbs");
            }
            // PBS keeps a public setter, unlike the collections, so it can be reassigned, even to
            // null, after construction.
            this.PBS = pbs;
            // All collections start empty instead of null, so callers can add to or enumerate them
            // straight away; they cannot be replaced from outside.
            this.Alias = new ImportFullProposalAliasInfoCollection();
            this.Travels = new ImportFullProposalTravelInfoCollection();
            // The number of tasks here is what ImportFullProposalPackageResult.FailedTasks
            // subtracts the succeeded count from.
            this.Tasks = new TaskInfoCollection();
            this.Estimates = new ImportFullProposalEstimateInfoCollection();
            this.TravelEstimates = new ImportFullProposalTravelEstimateInfoCollection();
        }
        /// <summary>
        /// Gets the PBS information
        /// </summary>
        public PBSInfo PBS { get; set; }
        /// <summary>
        /// Gets the collection of resource aliases that contained into this package
        /// </summary>
        public ImportFullProposalAliasInfoCollection Alias { get; private set; }
        /// <summary>
        /// Gets the collection of travels that contained into this package        
        /// </summary>
        public ImportFullProposalTravelInfoCollection Travels { get; private set; }
        /// <summary>
        /// Gets the collection of tasks that contained into this package        
        /// </summary>
        public TaskInfoCollection Tasks { get; private set; }
        /// <summary>
        /// Gets the collection of resource estimates that contained into this package        
        /// </summary>
        public ImportFullProposalEstimateInfoCollection Estimates { get; private set; }
        /// <summary>
        /// Gets the collection of travel estimates that contained into this package        
        /// </summary>
        public ImportFullProposalTravelEstimateInfoCollection TravelEstimates { get; private set; }
    }
}
