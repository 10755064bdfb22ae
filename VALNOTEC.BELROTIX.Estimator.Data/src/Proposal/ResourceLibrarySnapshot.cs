/*
 * Groups a proposal's resources into two lists of the same type, both starting empty, plus a
 * nullable LastSync time.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<ResourceSnapshot> Resources = new List<ResourceSnapshot>();
        public IList<ResourceSnapshot> ConflictedResources = new List<ResourceSnapshot>();
    }
}
