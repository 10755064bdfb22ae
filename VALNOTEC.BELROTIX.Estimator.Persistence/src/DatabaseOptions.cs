/*
 * Pairs a database type with a connection string, and ToString joins them as "type: connection
 * string".
 */
using VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions;

namespace VALNOTEC.BELROTIX.Estimator.Persistence
{
    public sealed class DatabaseOptions
    {
        public string ConnectionString { get; set; }

        public DatabaseType DatabaseType { get; set; }

        public override string ToString()
        {
            // A null connection string concatenates as empty, so the text ends with ": ".
            return DatabaseType.ToString() + ": " + ConnectionString;
        }
    }
}
