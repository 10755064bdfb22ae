/*
 * Holds a proposal's notes as a single string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalNotesSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public string Notes;
    }
}
