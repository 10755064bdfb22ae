/*
 * Request carrying a ProposalNameVersion value as raw bytes, the same shape as
 * SummaryFieldRequest.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TaskRequest : ConnectionInfoRequest
    {
        public byte[] ProposalNameVersion { get; set; }
    }
}
