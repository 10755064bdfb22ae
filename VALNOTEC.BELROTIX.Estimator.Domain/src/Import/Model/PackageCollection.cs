/*
 * Minimal ordered collection of Package objects that supports only adding, counting and
 * enumeration; Add accepts null and duplicates.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class PackageCollection : IEnumerable<Package>
    {
        private IList<Package> items;

        public PackageCollection()
        {
            items = new List<Package>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(Package package)
        {
            items.Add(package);
        }

        public IEnumerator<Package> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
