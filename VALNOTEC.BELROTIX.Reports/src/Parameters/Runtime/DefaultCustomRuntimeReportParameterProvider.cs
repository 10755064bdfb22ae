/*
 * Finds custom runtime parameter types in the target assembly at construction and creates them by
 * parameter name. A type qualifies when it is concrete, derives from RuntimeReportParameter and
 * carries a non-empty ParameterNameAttribute. Lookups match definition names exactly, with the
 * dictionary's default case-sensitive comparison.
 */
using VALNOTEC.BELROTIX.Reports.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class DefaultCustomRuntimeReportParameterProvider : ICustomRuntimeReportParameterProvider
    {
        private Dictionary<string, Type> parameters;

        public DefaultCustomRuntimeReportParameterProvider(ITargetAssemblyProvider assemblyProvider)
        {
            this.parameters = new Dictionary<string, Type>();
            this.LoadParameters(assemblyProvider);
        }

        private void LoadParameters(ITargetAssemblyProvider assemblyProvider)
        {
            var types = this.GetTargetAsssembly(assemblyProvider).GetTypes();

            var runtimeTypes = types.Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(RuntimeReportParameter)));

            foreach(var type in runtimeTypes)
            {
                var name = type.GetParameterName();

                if (name.IsPresent())
                {
                    // Uses the indexer, not Add, so if two types claim the same name, the one
                    // enumerated later replaces the earlier one without an error.
                    this.parameters[name] = type;
                }
            }
        }

        /// <summary>
        /// Virtual so that a subclass can scan a different assembly. It is called from the
        /// constructor, before a subclass's own constructor body runs.
        /// </summary>
        protected virtual Assembly GetTargetAsssembly(ITargetAssemblyProvider assemblyProvider)
        {
            return assemblyProvider.GetTargetAssmebly();
        }

        public RuntimeReportParameter GetParameter(ReportParameterDefinition definition)
        {
            if (this.parameters.ContainsKey(definition.Name))
            {
                // The custom type must have a public constructor that takes a
                // ReportParameterDefinition; a non-matching instance comes back as null from the
                // cast.
                return Activator.CreateInstance(this.parameters[definition.Name], definition) as RuntimeReportParameter;
            }

            return null;
        }
    }
}
