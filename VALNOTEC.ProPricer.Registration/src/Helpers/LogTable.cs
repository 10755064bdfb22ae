/*
 * Keeps a one-column SQLite table of installation IDs and offers read, insert, update-or-insert
 * and delete over it. A subclass supplies the connection, the table name and the column
 * constraint. EnsureTableExistance creates the table that the other statements expect. Every write
 * goes through Execute, which binds the single @InstallationID parameter when data is given and
 * returns the affected row count. Update relies on that count.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace VALNOTEC.ProPricer.Registration.Helpers
{
    internal interface ILogTable
    {
        IEnumerable<LogData> Read();
        void Insert(LogData data);
        /// <summary>
        /// The argument is raw SQL condition text; callers must escape values themselves.
        /// </summary>
        void Delete(string where);
    }

    internal enum LogAction
    {
        Log,
        Delete,
        RecordSet
    }

    internal interface ILogResult
    {
        LogAction Action { get;  }

        bool HasError { get;  }

        System.Exception Error { get; }

        IEnumerable<LogData> LogItems { get; }
    }

    /// <summary>
    /// Column constraints used when a log table defines its schema.
    /// </summary>
    internal enum FieldConstraint
    {
        None,
        PrimaryKey,
        NotNull
    }
}

namespace VALNOTEC.ProPricer.Registration.Helpers
{
    /// <summary>
    /// A log table in the given SQLite connection, with one InstallationID column. The connection
    /// must be open while the table is used.
    /// </summary>
    internal abstract class LogTable : ILogTable
    {
        private const string InstallationIdField = "InstallationID";

        private readonly SQLiteConnection dbConnection;
        private readonly string tableName;
        private readonly FieldConstraint installationIdConstraint;

        protected LogTable(SQLiteConnection dbConnection, string tableName, FieldConstraint installationIdConstraint)
        {
            this.dbConnection = dbConnection;
            this.tableName = tableName;
            this.installationIdConstraint = installationIdConstraint;
        }

        public void EnsureTableExistance()
        {
            // Maps the constraint to a column suffix; for example, NotNull yields "InstallationID
            // TEXT NOT NULL", and None adds nothing.
            string constraint = installationIdConstraint == FieldConstraint.PrimaryKey ? " PRIMARY KEY"
                : installationIdConstraint == FieldConstraint.NotNull ? " NOT NULL" : string.Empty;

            Execute("CREATE TABLE IF NOT EXISTS " + tableName + " (" + InstallationIdField + " TEXT" + constraint + ")", null);
        }

        public IEnumerable<LogData> Read()
        {
            // The query runs lazily. The command and reader are created on the first MoveNext and
            // disposed when enumeration ends or the enumerator is disposed, so the connection must
            // stay open until then.
            using (SQLiteCommand command = new SQLiteCommand("SELECT " + InstallationIdField + " FROM " + tableName, dbConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL column value becomes a null InstallationId rather than reaching
                    // GetString.
                    yield return new LogData { InstallationId = reader.IsDBNull(0) ? null : reader.GetString(0) };
                }
            }
        }

        public void Insert(LogData data)
        {
            Execute("INSERT INTO " + tableName + " (" + InstallationIdField + ") VALUES (@InstallationID)", data);
        }

        /// <summary>
        /// Writes the data over the rows the condition selects, or adds it when none does.
        /// </summary>
        public void Update(LogData data, string where)
        {
            // ExecuteNonQuery reports the number of rows changed. A count of 0 means the condition
            // matched no row, so the data is inserted as a new row instead.
            if (Execute("UPDATE " + tableName + " SET " + InstallationIdField + " = @InstallationID WHERE " + where, data) == 0)
            {
                Insert(data);
            }
        }

        public void Delete(string where)
        {
            Execute("DELETE FROM " + tableName + " WHERE " + where, null);
        }

        private int Execute(string commandText, LogData data)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, dbConnection))
            {
                // Callers whose statement has no @InstallationID placeholder pass null, so no
                // parameter is bound.
                if (data != null)
                {
                    command.Parameters.AddWithValue("@InstallationID", data.InstallationId);
                }

                return command.ExecuteNonQuery();
            }
        }
    }
}
