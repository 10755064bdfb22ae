// Stands in for com.softwarekey.Client.Licensing.SystemIdentifierAlgorithm of the SoftwareKey licence client.
using System.Collections.Generic;

namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// Reads the identifiers of the running system in one way.
    /// </summary>
    public abstract class SystemIdentifierAlgorithm
    {
        protected SystemIdentifierAlgorithm(string algorithmId)
        {
        }

        public abstract List<SystemIdentifier> GetIdentifiers();
    }
}
