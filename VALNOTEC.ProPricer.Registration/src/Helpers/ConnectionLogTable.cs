using System.Data.SQLite;

namespace VALNOTEC.ProPricer.Registration.Helpers
{
    /// <summary>
    /// One record per connection.
    /// </summary>
    internal sealed class ConnectionLogTable : LogTable
    {
        public ConnectionLogTable(SQLiteConnection dbConnection)
            : base(dbConnection, "ConnectionLog", FieldConstraint.NotNull)
        { }
    }
}
