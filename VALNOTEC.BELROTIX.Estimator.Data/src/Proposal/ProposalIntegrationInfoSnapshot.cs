/*
 * Links a proposal to a data server named by a string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalIntegrationInfoSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public string DataServer;
    }
}
