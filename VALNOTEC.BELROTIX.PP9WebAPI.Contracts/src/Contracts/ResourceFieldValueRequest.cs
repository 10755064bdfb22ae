/*
 * Request naming a resource field by raw bytes, without naming any proposal.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ResourceFieldValueRequest : ConnectionInfoRequest
    {
        public byte[] ResourceFieldName { get; set; }
    }
}
