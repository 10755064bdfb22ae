/*
 * One node of a proposal breakdown structure; Parent is nullable, so a node can have no parent.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalBreakdownStructureSnapshot
    {
        public Guid Id;
        public Guid? Parent;
        public Guid Proposal;
        public string Name;
        public string Description;
        public bool SupportsEstimates;
    }
}
