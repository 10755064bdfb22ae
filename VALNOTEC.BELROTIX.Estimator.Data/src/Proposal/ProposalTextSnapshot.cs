/*
 * Holds a proposal's text content as one string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalTextSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public string Content;
    }
}
