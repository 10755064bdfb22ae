/*
 * Contract supplying create, stored-procedure and per-version upgrade script text for a database
 * type.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDatabaseScriptManager
    {
        string GetCreateScript(DatabaseType type);

        string GetStoredProcedureScript(DatabaseType type);

        string GetUpgradeScript(DatabaseType type, int version);
    }
}
