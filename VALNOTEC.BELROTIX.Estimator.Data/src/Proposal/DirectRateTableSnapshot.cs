/*
 * Holds a direct rate table for one proposal, with a full indirect rate table and rate band table
 * embedded in it. Each element points to its resource, indirect pool, rate band and accounting
 * calendar through the nested types of ResourceIdentitySnapshot, which hold only a nullable Id and
 * a Conflicted flag. Each element also carries its own rate info and a BTL position.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class DirectRateTableSnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public String Name;
        public String Description;

        public IndirectRateTableSnapshot IndirectRateTable;
        public RateBandTableSnapshot RateBandTable;
        public bool IsConflicted;
        /// <summary>
        /// Non-nullable, unlike LastSync on the library snapshots, so it is DateTime.MinValue when
        /// unset.
        /// </summary>
        public DateTime LastSync;
        

        public IList<DirectRateElementSnapshot> Elements = new List<DirectRateElementSnapshot>();

        public class DirectRateElementSnapshot
        {
            public ResourceIdentitySnapshot.ResourceSnapshot Resource;
            public ResourceIdentitySnapshot.IndirectPoolSnapshot IndirectPool;
            public ResourceIdentitySnapshot.RateBandSnapshot RateBand;
            public ResourceIdentitySnapshot.AccountingCalendarSnapshot AccountingCalendar;
            public RateInfoSnapshot RateInfo;
            public Int16 BTLPosition;
            public IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> ResourceFields = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
        }
    }
}
