/*
 * Contract mapping a database type to its connection info. CommandContext throws when it returns
 * null.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IServerConnectionInfoFactory
    {
        ServerConnectionInfo Create(DatabaseType dbType);
    }
}
