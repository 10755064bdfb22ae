/*
 * Contract for a version record: its number, user, timestamp text, kind and table name.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IVersionProvider
    {
        int Version { get; }
        string User { get; }
        string Timestamp { get; }
        VersionType VersionType { get; }
        string TableName { get; }
    }
}
