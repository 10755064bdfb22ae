namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Represents a default implementation of <see cref="IParameterConfiguratorStore"/>
    /// </summary>
    public class DefaultParameterConfiguratorStore : IParameterConfiguratorStore
    {
        private readonly Dictionary<string, Type> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultParameterConfiguratorStore"/>
        /// </summary>
        /// <param name="assemblyProvider">A tareget assembly provider.</param>
        public DefaultParameterConfiguratorStore(ITargetAssemblyProvider assemblyProvider)
        {
            items = new Dictionary<string, Type>();
            this.LoadParameterConfigurators(assemblyProvider);
        }

        private void LoadParameterConfigurators(ITargetAssemblyProvider assemblyProvider)
        {
            var target = assemblyProvider.GetTargetAssmebly();
            this.LoadParameterConfigurators(target, typeof(IParameterConfigurator), items);
        }

        private void LoadParameterConfigurators(Assembly assy, Type target, Dictionary<string, Type> storage)
        {
            // Concrete types implementing IParameterConfigurator are keyed by the name
            // GetParameterName gives, not by the Name property on the instance.
            foreach (var type in assy.GetTypes().Where(type => !type.IsAbstract && type.GetInterfaces().Contains(target)))
            {
                var paramName = type.GetParameterName();

                // Types without a present parameter name are skipped and can never be looked up.
                if (StringUtils.IsPresent(paramName))
                {
                    // Indexer assignment means a duplicate name does not throw; the last type
                    // enumerated wins.
                    storage[paramName] = type;
                }
            }
        }

        /// <summary>
        /// Gets parameter configurator by name.
        /// </summary>
        /// <param name="name">A name of parameter configurator to get.</param>
        /// <returns>
        /// A <see cref="IParameterConfigurator"/> instance. Or null if no parameter configurator with a matched name.
        /// </returns>
        public IParameterConfigurator GetConfigurator(string name)
        {
            return GetItem<IParameterConfigurator>(name, items);
        }

        private T GetItem<T>(string name, Dictionary<string, Type> storage) where T : class
        {
            // A null name throws ArgumentNullException from the dictionary; keys compare with the
            // default case-sensitive comparer.
            if (storage.ContainsKey(name))
            {
                // A fresh configurator is created per lookup and needs a public parameterless
                // constructor.
                return Activator.CreateInstance(storage[name]) as T;
            }

            return null;
        }
    }
}
