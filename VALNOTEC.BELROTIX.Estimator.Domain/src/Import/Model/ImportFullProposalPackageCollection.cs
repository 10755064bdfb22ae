using System.Collections;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a collection of Import Full Proposal packages per single PBS
    /// </summary>
    public sealed class ImportFullProposalPackageCollection : IEnumerable<ImportFullProposalPackage>
    {
        /// <summary>
        /// Initializes a new instance of collection
        /// </summary>
        public ImportFullProposalPackageCollection()
        {
            // The list starts empty, so Count is 0 and enumeration yields nothing until Add is
            // called.
            this.items = new List<ImportFullProposalPackage>();
        }
        /// <summary>
        /// Gets the count of packages
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        /// <summary>
        /// Adds a package into the collection
        /// </summary>
        /// <param name="package">The package to add</param>
        public void Add(ImportFullProposalPackage package)
        {
            // Neither null nor duplicate packages are rejected; both are stored in insertion
            // order.
            items.Add(package);
        }
        // this collection of result packages
        private IList<ImportFullProposalPackage> items;

        /// <summary>
        /// Enumeration goes straight over the inner list, so adding a package while enumerating
        /// throws.
        /// </summary>
        public IEnumerator<ImportFullProposalPackage> GetEnumerator()
        {
            return items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
