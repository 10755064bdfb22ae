/*
 * Holds a rate band table; each element refers to a rate band by Id and Conflicted flag and
 * carries a band type and rate info.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class RateBandTableSnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public String Name;
        public String Description;
        public bool IsOverride;

        /// <summary>
        /// Has no initializer, so it is null until assigned, unlike the element lists of the direct
        /// and indirect rate tables.
        /// </summary>
        public IList<RateBandTableElementSnapshot> Elements;

        public class RateBandTableElementSnapshot
        {
            public ResourceIdentitySnapshot.RateBandSnapshot RateBand;
            public string BandType;
            public RateInfoSnapshot RateInfo;
        }
    }
}
