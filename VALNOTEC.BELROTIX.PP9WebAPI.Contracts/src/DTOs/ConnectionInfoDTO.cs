/*
 * A connection given by user name, password and connection name, all as plain strings.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ConnectionInfoDTO
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ConnectionName { get; set; }
    }
}
