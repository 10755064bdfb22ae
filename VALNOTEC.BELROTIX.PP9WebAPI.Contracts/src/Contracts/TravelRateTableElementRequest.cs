/*
 * Request naming, by raw bytes, the travel rate table whose elements are wanted.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelRateTableElementRequest : ConnectionInfoRequest
    {
        public byte[] TravelRateTable { get; set; }
    }
}
