/*
 * Request for the travel expenses of a proposal identified by raw bytes.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelExpenseByProposalRequest : ConnectionInfoRequest
    {
        public byte[] ProposalId { get; set; }
    }
}
