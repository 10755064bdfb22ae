using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a succeeded full proposal package result
    /// </summary>
    public sealed class FullProposalPackageSuccessResult : FullProposalPackageResult
    {
        /// <summary>
        /// Initializes a new instance of package result for success import
        /// </summary>
        /// <param name="package">The imported package</param>
        public FullProposalPackageSuccessResult(ImportFullProposalPackage package)
            : base(package)
        {
            // Starts empty; recorders are added one at a time through Add.
            this.recorders = new List<IDomainEventRecorder>();            
        }
        /// <summary>
        /// Gets the recorders used in the import operation
        /// </summary>
        public IEnumerable<IDomainEventRecorder> Recorders
        {
            get
            {
                // The inner list is exposed as IEnumerable, so later Adds are visible to callers
                // that already hold it.
                return this.recorders;
            }
        }
        /// <summary>
        /// Ads the specified recorder used to record events
        /// </summary>
        /// <param name="recorder">The recorder</param>
        public void Add(IDomainEventRecorder recorder)
        {
            this.recorders.Add(recorder);
        }
        // internal data
        private IList<IDomainEventRecorder> recorders;        
    }
}
