/*
 * Keeps the AliasInfo objects of an import in insertion order, creating each through
 * AliasInfo.Factory so its null checks on PBS and resource run at Add time. Find looks an alias up
 * by Id, Contains tests for a given instance, and enumeration yields the items in the order they
 * were added.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class AliasInfoCollection : IEnumerable<AliasInfo>
    {
        private IList<AliasInfo> items;

        public AliasInfoCollection()
        {
            items = new List<AliasInfo>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(Guid id,
            PBSInfo pbs,
            ResourceInfo resource,
            IndirectPoolInfo burdenPool,
            RateBandInfo rateBand,
            CustomResourceFieldAssignmentCollection externalCustomFields,
            CustomResourceFieldAssignmentCollection customFields,
            AccountingCalendarInfo accountingCalendar,
            string aliasName,
            byte resourceIdType)
        {
            var item = AliasInfo.Factory.Create(
                id,
                pbs,
                resource,
                burdenPool,
                rateBand,
                externalCustomFields,
                customFields,
                accountingCalendar,
                aliasName,
                resourceIdType);
            items.Add(item);
        }

        public AliasInfo Find(Guid id)
        {
            // Returns the first alias with that Id, or null; Add does not reject duplicate Ids, so
            // only the earliest one is found.
            return (from a in items where a.Id == id select a).FirstOrDefault();
        }

        public bool Contains(AliasInfo alias)
        {
            // Delegates to the list's Contains, so matching follows whatever Equals AliasInfo
            // uses.
            return items.Contains(alias);
        }

        public IEnumerator<AliasInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same list in
        /// the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
