/*
 * Groups a proposal's destinations into two lists of the same type, both starting empty, plus a
 * nullable LastSync time.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class DestinationLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<DestinationSnapshot> Destinations = new List<DestinationSnapshot>();
        public IList<DestinationSnapshot> ConflictedDestinations = new List<DestinationSnapshot>();
    }
}
