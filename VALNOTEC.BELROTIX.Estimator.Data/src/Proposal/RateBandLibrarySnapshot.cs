/*
 * Groups a proposal's rate bands into two lists of the same type, both starting empty, plus a
 * nullable LastSync time.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class RateBandLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<RateBandSnapshot> RateBands = new List<RateBandSnapshot>();
        public IList<RateBandSnapshot> ConflictedRateBands = new List<RateBandSnapshot>();
    }
}
