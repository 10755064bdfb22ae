/*
 * Keeps imported travel items in insertion order, creating each one through TravelInfo.Factory, so
 * the item's null and empty-id checks run on Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class TravelInfoCollection : IEnumerable<TravelInfo>
    {
        IList<TravelInfo> items;

        public TravelInfoCollection()
        {            
            items = new List<TravelInfo>();
        }

        public int Count => items.Count;

        public void Add(Guid id, PBSInfo pbs, string name, DestinationInfo destination, ResourceInfo resource, IndirectPoolInfo burdenPool, RateBandInfo rateBand, CustomResourceFieldAssignmentCollection externalCustomFields, CustomResourceFieldAssignmentCollection customFields, TravelExpenseInfoCollection expenses)
        {     
            var travel = TravelInfo.Factory.Create(id, pbs, name, destination, resource, burdenPool, rateBand, externalCustomFields, customFields, expenses);
            items.Add(travel);
        }

        /// <summary>
        /// Returns the first item with the id, or null; Add does not block duplicate ids, so later
        /// items with the same id are hidden from this lookup.
        /// </summary>
        public TravelInfo Find(Guid id)
        {
            return items.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Compares by reference, since neither TravelInfo nor BaseInfo overrides Equals; a
        /// different object with the same Id is not found.
        /// </summary>
        public bool Contains(TravelInfo travel)
        {
            return items.Contains(travel);
        }

        public IEnumerator<TravelInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
