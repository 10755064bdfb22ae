/*
 * Names a resource alias within a breakdown node and carries its alias type, full resource
 * identity and a timestamp.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceAliasSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public Guid ProposalBreakdownStructure;
        public string Name;
        public ResourceAliasType Type;
        public ResourceIdentitySnapshot ResourceIdentity;
        public DateTime Timestamp;
    }
}
