/*
 * Groups a proposal's curves into two lists of the same type, both starting empty, with a LastSync
 * that is null until set.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class CurveLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<CurveSnapshot> Curves = new List<CurveSnapshot>();
        public IList<CurveSnapshot> ConflictedCurves = new List<CurveSnapshot>();
    }
}
