/*
 * Request that adds a proposal identifier, sent as raw bytes, to the inherited connection info.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public sealed class AccountingCalendarByProposalRequest : ConnectionInfoRequest
    {
        public byte[] ProposalId { get; set; }
    }
}
