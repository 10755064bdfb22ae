/*
 * Contract exposing the database and stored-procedure version numbers as integers.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDBVersions
    {
        int Database { get; }
        int StoredProcedures { get; }

    }
}
