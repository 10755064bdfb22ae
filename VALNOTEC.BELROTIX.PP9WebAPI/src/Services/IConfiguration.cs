/*
 * Read-only settings contract: a server name, a port number and a key.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public interface IConfiguration
    {
        string ServerName { get; }
        int ServerPort { get; }
        string Key { get; }
    }
}
