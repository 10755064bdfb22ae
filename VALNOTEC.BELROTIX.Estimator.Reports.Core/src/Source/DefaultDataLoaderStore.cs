/*
 * Scans one target assembly at construction for concrete IDataLoader types, keys them by their
 * DataLoaderName, and builds a new loader instance on each lookup.
 */
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    public class DefaultDataLoaderStore : IDataLoaderStore
    {
        private readonly Dictionary<string, Type> items;

        public DefaultDataLoaderStore(ITargetAssemblyProvider assemblyProvider)
        {
            this.items = new Dictionary<string, Type>();
            this.Load(assemblyProvider);
        }

        public IDataLoader GetDataLoader(string name)
        {
            // An unknown name throws KeyNotFoundException; each call activates a fresh instance
            // through the parameterless constructor.
            return Activator.CreateInstance(this.items[name]) as IDataLoader;
        }

        private void Load(ITargetAssemblyProvider assemblyProvider)
        {
            foreach (var type in GetTypes(assemblyProvider))
            {
                var attribute = type.GetDataLoaderName();
                // Add throws on a duplicate key, so two loaders sharing a name, or two lacking the
                // attribute, make construction fail.
                this.items.Add(attribute, type);
            }
        }

        private IEnumerable<Type> GetTypes(ITargetAssemblyProvider assemblyProvider)
        {
            // GetInterfaces includes inherited interfaces; the IsAbstract check also drops
            // interface types themselves.
            return GetTargetAssembmly(assemblyProvider).GetTypes().Where(type => !type.IsAbstract && type.GetInterfaces().Contains(typeof(IDataLoader)));
        }

        protected virtual Assembly GetTargetAssembmly(ITargetAssemblyProvider assemblyProvider)
        {
            return assemblyProvider.GetTargetAssmebly();
        }

    }
}
