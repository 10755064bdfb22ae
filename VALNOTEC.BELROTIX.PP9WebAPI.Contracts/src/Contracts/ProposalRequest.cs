/*
 * Request naming a proposal by raw bytes alongside the inherited connection info.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ProposalRequest : ConnectionInfoRequest
    {
        public byte[] Proposal { get; set; }
    }
}
