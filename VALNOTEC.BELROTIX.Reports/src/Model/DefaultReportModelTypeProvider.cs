/*
 * Builds a name-to-type map of report models once, at construction, by scanning the target
 * assembly for concrete subclasses of ReportModel. Lookups are then read-only.
 */
namespace VALNOTEC.BELROTIX.Reports.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DefaultReportModelTypeProvider : IReportModelTypeProvider
    {
        private readonly Dictionary<string, Type> modelTypes = new Dictionary<string, Type>();

        public DefaultReportModelTypeProvider(ITargetAssemblyProvider assemblyProvider)
        {
            this.LoadReportModels(assemblyProvider);
        }

        private void LoadReportModels(ITargetAssemblyProvider assemblyProvider)
        {
            var types = this.GetReportModelsTypes(assemblyProvider);

            foreach (var type in types)
            {
                var name = type.GetReportModelName();
                // Dictionary.Add throws ArgumentException when two model types resolve to the same
                // name, so such a clash stops construction.
                this.modelTypes.Add(name, type);
            }
        }

        private IEnumerable<Type> GetReportModelsTypes(ITargetAssemblyProvider assemblyProvider)
        {
            return assemblyProvider.GetTargetAssmebly().GetTypes().Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(ReportModel)));
        }

        public IEnumerable<Type> GetAll()
        {
            return this.modelTypes.Values;
        }

        /// <summary>
        /// Gives null for an unregistered name, which DefaultReportModelStore turns into
        /// ReportModelNotFoundException. A null name makes TryGetValue throw.
        /// </summary>
        public Type Get(string name)
        {
            Type type = null;
            this.modelTypes.TryGetValue(name, out type);
            return type;
        }
    }
}
