/*
 * Holds a travel rate table for a proposal, with weekly and monthly rental car switches, days per
 * week and month, a TimeUnit timescale and per-destination elements. Each destination element
 * refers to a destination and a resource, carries resource fields and lists expenses. Each expense
 * holds three rate infos with matching override flags, plus its own resource and fields.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TravelRateTableSnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public String Name;
        public String Description;
        public Boolean EnableWeeklyRentalCarRate;
        public Boolean EnableWeeklyRentalCarQuantity;
        public Double DaysPerWeek;
        public Boolean EnableMonthlyRentalCarRate;
        public Boolean EnableMonthlyRentalCarQuantity;
        public Double DaysPerMonth;
        public bool IsConflicted;
        /// <summary>
        /// Typed as TimeUnit from the ProPricer data namespace, while IndirectRateTableSnapshot
        /// keeps its timescale as a string.
        /// </summary>
        public TimeUnit Timescale;
        /// <summary>
        /// Non-nullable, so it is DateTime.MinValue when unset.
        /// </summary>
        public DateTime LastSync;
        
        public IList<DestinationElementSnapshot> Destinations = new List<DestinationElementSnapshot>();

        public class DestinationElementSnapshot
        {
            /// <summary>
            /// Uses TravelSnapshot's nested DestinationSnapshot, a nullable Id with a Conflicted
            /// flag, not the library DestinationSnapshot.
            /// </summary>
            public TravelSnapshot.DestinationSnapshot Destination;
            public ResourceIdentitySnapshot.ResourceSnapshot Resource;
            public string Comment;
            public IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> ResourceFields = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
            public IList<TravelElementExpenseSnapshot> ElementExpenses = new List<TravelElementExpenseSnapshot>();
        }

        public sealed class TravelElementExpenseSnapshot
        {
            public Guid ExpenseId;
            public Boolean IsDefaultRateOverride;
            public Boolean IsDefaultRate2Override;
            public Boolean IsDefaultRate3Override;
            public RateInfoSnapshot RateInfo;
            public RateInfoSnapshot RateInfo2;
            public RateInfoSnapshot RateInfo3;
            public ResourceIdentitySnapshot.ResourceSnapshot Resource;
            public IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> ResourceFields = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
        }
    }
}
