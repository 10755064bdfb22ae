/*
 * Maps data group names to reader types and creates readers on demand. At construction the target
 * assembly is scanned once for concrete DataGroupReader subclasses, and each is stored under the
 * name Extensions.GetDataGroupReaderName gives it. Each GetGroupReader call then builds a new
 * reader by passing the DataGroup to that type's constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public class DefaultDataGroupReaderStore : IDataGroupReaderStore {

        private readonly Dictionary<string, Type> groupReaders;

        public DefaultDataGroupReaderStore(ITargetAssemblyProvider assemblyProvider) {
            groupReaders = new Dictionary<string, Type>();
            Load(assemblyProvider);
        }

        private void Load(ITargetAssemblyProvider assemblyProvider) {
            var types = GetTypes(assemblyProvider);
            foreach (var type in types) {
                var groupName = Extensions.GetDataGroupReaderName(type);
                // Dictionary.Add throws ArgumentException when two reader types yield the same
                // name, so construction fails in that case.
                groupReaders.Add(groupName, type);
            }
        }

        private IEnumerable<Type> GetTypes(ITargetAssemblyProvider assemblyProvider) {
            var assemblyTypes = GetTargetAssembmly(assemblyProvider).GetTypes();
            var root = typeof(DataGroupReader);
            // IsSubclassOf excludes DataGroupReader itself but includes indirect subclasses;
            // abstract ones are skipped because they cannot be instantiated.
            return assemblyTypes.Where(type => !type.IsAbstract && type.IsSubclassOf(root));
        }

        /// <summary>
        /// Virtual so a derived store can scan a different assembly than the provider returns.
        /// </summary>
        protected virtual Assembly GetTargetAssembmly(ITargetAssemblyProvider assemblyProvider) => assemblyProvider.GetTargetAssmebly();

        public DataGroupReader GetGroupReader(DataGroup dataGroup) {
            var groupName = dataGroup.Name;
            if (groupReaders.ContainsKey(groupName)) {
                // Lookup is by dataGroup.Name with the dictionary's default case-sensitive
                // comparison, and Activator needs a public constructor accepting the DataGroup,
                // otherwise it throws MissingMethodException.
                if (Activator.CreateInstance(groupReaders[groupName], new object[] { dataGroup }) is DataGroupReader reader) {
                    return reader;
                }
                throw new GroupReaderNotFoundException();
            }
            else {
                throw new GroupReaderNotFoundException();
            }
        }

    }

}
