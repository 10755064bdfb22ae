/*
 * Holds one PBS entry together with the task, travel, estimate, travel estimate and alias info
 * gathered for it. The constructor requires a PBS and creates every collection empty, so none of
 * the collections starts null. ImportPackageResult later wraps a package to record whether its
 * import succeeded, was skipped or failed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class Package
    {
        //Package is the collection of TaskInfo, TravelInfo, EstimateInfo
        //and TravelEstimateInfo it also provides an alias colleciton and 
        //a PBSInfo base.
        public Package(PBSInfo pbs)
        {
            // Passing a null PBS throws ArgumentNullException. The other collections are created
            // here and are never replaced, because their setters are private.
            this.PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
            
            Alias = new AliasInfoCollection();
            Travels = new TravelInfoCollection();
            Tasks = new TaskInfoCollection();
            Estimates = new EstimateInfoCollection();
            TravelEstimates = new TravelEstimateInfoCollection();
        }

        /// <summary>
        /// Unlike the collections, PBS has a public setter, so it can be reassigned after
        /// construction.
        /// </summary>
        public PBSInfo PBS { get; set; }

        public AliasInfoCollection Alias { get; private set; }
        
        public TravelInfoCollection Travels { get; private set; }
        
        public TaskInfoCollection Tasks { get; private set; }
        
        public EstimateInfoCollection Estimates { get; private set; }
        
        public TravelEstimateInfoCollection TravelEstimates { get; private set; }
    }
}
