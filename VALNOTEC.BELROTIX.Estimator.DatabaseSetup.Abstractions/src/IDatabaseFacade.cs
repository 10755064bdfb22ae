/*
 * Contract for the database operations used by setup commands: creating, dropping and checking
 * databases and tables, running scripts with or without a transaction, and reading and inserting
 * rows. Inserting has a twin method that returns the script text instead of running it. Queries
 * take a field list, optional conditions and optional ordering.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDatabaseFacade
    {
        void CreateDb(string name);
        void DropDb(string name);

        void ExecuteScript(string script, string dbName = null);

        bool SupportsTransactions { get; }
        void ExecuteScriptWithTransaction(string script, string dbName);

        bool ExistsDb(string name);
        bool TableExists(string dbName, string table);
        bool TableHasData(string dbName, string table, IEnumerable<DatabaseQueryCondition> condition = null);
        void InsertTableData(string dbName, string table, IEnumerable<DatabaseFieldValue> values);

        string GetInsertTableDataScript(string dbName, string table, IEnumerable<DatabaseFieldValue> values);

        DatabaseQueryResult GetTableData(string dbName, string table, IEnumerable<DatabaseFieldInfo> fields, IEnumerable<DatabaseQueryCondition> conditions = null, IEnumerable<DatabaseFieldInfo> orderByFields = null, bool ascendingOrder = true);
    }
}
