/*
 * Groups a proposal's resource fields in one list that starts empty, with no conflicted list,
 * unlike the other libraries.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceFieldLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<ResourceFieldSnapshot> ResourceFields = new List<ResourceFieldSnapshot>();
    }
}
