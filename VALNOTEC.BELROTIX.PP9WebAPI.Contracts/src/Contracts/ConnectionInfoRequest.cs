/*
 * Base request holding the connection info as a byte array; the other request contracts here
 * inherit it.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ConnectionInfoRequest
    {
        public byte[] ConnectionInfo { get; set; }
    }
}
