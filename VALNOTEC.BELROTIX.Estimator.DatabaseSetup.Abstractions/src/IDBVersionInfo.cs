/*
 * Contract holding the database and stored-procedure version providers. GetDBVersions takes an
 * optional array of version types as selectors.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDBVersionInfo
    {
        IVersionProvider Database { get; set; }
        IVersionProvider StoredProcedures { get; set; }
        IEnumerable<IVersionProvider> GetDBVersions(VersionType[] selectors = null);
    }
}
