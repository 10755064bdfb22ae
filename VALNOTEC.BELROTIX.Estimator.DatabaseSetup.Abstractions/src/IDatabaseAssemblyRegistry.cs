/*
 * Contract for registering assembly descriptors, listing the registered assemblies and finding a
 * descriptor by database type.
 */
using System.Collections.Generic;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDatabaseAssemblyRegistry
    {
        void Register(IAssemblyInfo assemblyInfo);

        IEnumerable<Assembly> Assemblies { get; }

        IAssemblyInfo GetAssembly(DatabaseType type);
    }
}
