/*
 * Request naming a direct rate table by raw bytes, together with a LoadRates flag.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class DirectRateTableRequest : ConnectionInfoRequest
    {
        public byte[] DirectRateTable { get; set; }
        public bool LoadRates { get; set; }
    }
}
