/*
 * Request naming a proposal by Guid rather than raw bytes, together with a LoadRates flag.
 */
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class DirectRateTableByProposalRequest : ConnectionInfoRequest
    {
        public Guid Proposal { get; set; }
        public bool LoadRates { get; set; }
    }
}
