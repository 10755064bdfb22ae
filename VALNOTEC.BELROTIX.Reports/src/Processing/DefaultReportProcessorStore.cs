namespace VALNOTEC.BELROTIX.Reports.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Represents default implementation of <see cref="IReportProcessorStore"/>
    /// </summary>
    public class DefaultReportProcessorStore : IReportProcessorStore
    {
        private readonly List<Type> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportProcessorStore"/> class.
        /// </summary>
        /// <param name="assemblyProvider">A target assembly provider, use to get a target assembly to process.</param>
        public DefaultReportProcessorStore(ITargetAssemblyProvider assemblyProvider)
        {
            this.items = new List<Type>();
            // The scan runs once here; with the singleton registration, types added to the target
            // assembly later are not seen.
            this.Load(assemblyProvider);
        }

        private void Load(ITargetAssemblyProvider assemblyProvider)
        {
            foreach (var type in this.GetProcessorTypes(assemblyProvider))
            {
                this.items.Add(type);
            }
        }

        private IEnumerable<Type> GetProcessorTypes(ITargetAssemblyProvider assemblyProvider)
        {
            // Only concrete types that implement IReportProcessor directly or through a base are
            // picked up; GetTypes throws if any type in the assembly cannot be loaded.
            return assemblyProvider.GetTargetAssmebly()
                .GetTypes()
                .Where(type => !type.IsAbstract && type.GetInterfaces().Contains(typeof(IReportProcessor)));
        }

        /// <summary>
        /// Gets all report processors.
        /// </summary>
        /// <returns>
        /// An enumerable of <see cref="IReportProcessor"/>.
        /// </returns>
        public IEnumerable<IReportProcessor> GetAll()
        {
            // A new processor instance is created on every enumeration, so each needs a public
            // parameterless constructor and cannot keep state between runs.
            return this.items.Select(i => Activator.CreateInstance(i) as IReportProcessor);
        }
    }
}
