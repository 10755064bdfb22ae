/*
 * Exceptions for connection info. One is thrown when the factory has nothing for a database type,
 * and its message names that type. The other is thrown when the stored info is not of the
 * requested type.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class ServerConnectionInfoForDatabaseTypeNotFoundException : Exception
    {
        public ServerConnectionInfoForDatabaseTypeNotFoundException(DatabaseType dbType) : base($"No matching server connection info found for database type {dbType.ToString()}.")
        {
        }
    }
    public sealed class InvalidServerConnectionInfoException : Exception
    {
        public InvalidServerConnectionInfoException() : base($"Invalid Server connection info.")
        {
        }
    }
}
