/*
 * Contract for reading the system's current versions and the versions stored in a database. It
 * also writes versions, either directly or as script text, and can be limited to selected version
 * types.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IVersioningService
    {
        IDBVersions GetSystemCurrentVersions();
        IDBVersionInfo GetCurrentVersions(IDatabaseFacade dbFacade, string dbName);
        void SetVersions(IDatabaseFacade dbFacade, string dbName, IDBVersionInfo version, VersionType[] selectors = null);
        string GetSetVersionScript(IDatabaseFacade dbFacade, string dbName, IDBVersionInfo version, VersionType[] selectors = null);
    }
}
