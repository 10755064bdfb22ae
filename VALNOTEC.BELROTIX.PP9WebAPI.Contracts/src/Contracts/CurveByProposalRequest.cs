/*
 * Request for curves that names the proposal by an identifier sent as raw bytes.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public sealed class CurveByProposalRequest : ConnectionInfoRequest
    {
        public byte[] ProposalId { get; set; }
    }
}
