/*
 * Request naming both a proposal and a resource field, each as raw bytes.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ResourceFieldValueByProposalRequest : ConnectionInfoRequest
    {
        public byte[] ProposalId { get; set; }
        public byte[] ResourceFieldName { get; set; }
    }
}
