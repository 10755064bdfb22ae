/*
 * Groups a proposal's indirect pools into two lists of the same type, both starting empty, plus a
 * nullable LastSync time.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class IndirectPoolLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<IndirectPoolSnapshot> IndirectPools = new List<IndirectPoolSnapshot>();
        public IList<IndirectPoolSnapshot> ConflictedIndirectPools = new List<IndirectPoolSnapshot>();
    }
}
