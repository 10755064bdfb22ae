/*
 * Finds every CommandDescriptor subclass in this assembly by reflection and creates one instance
 * of each when the manager is built. Lookups then search that fixed list by command name.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{

    public sealed class CommandDescriptorManager : ICommandDescriptorManager
    {
        /// <summary>
        /// Get all command descriptors.
        /// </summary>
        private static List<CommandDescriptor> GetCommandDescriptors()
        {
            var items = new List<CommandDescriptor>();

            // IsSubclassOf leaves out CommandDescriptor itself. Each match is created with
            // Activator.CreateInstance(type), so it needs a public parameterless constructor.
            var types = typeof(CommandDescriptorManager).GetTypeInfo().Assembly.GetTypes()
                .Where(t => t.GetTypeInfo().IsSubclassOf(typeof(CommandDescriptor)));

            foreach (var type in types)
            {
                CommandDescriptor instance = null;

                try
                {
                    instance = Activator.CreateInstance(type) as CommandDescriptor;
                }
                catch (Exception ex)
                {
                    // Activator wraps an exception thrown inside the descriptor's constructor, so
                    // the inner exception is rethrown instead.
                    throw ex.InnerException;
                }

                items.Add(instance);
            }

            return items;
        }

        /// <summary>
        /// The list is built once for each manager instance. The manager is registered as a
        /// singleton, so discovery runs once per service provider.
        /// </summary>
        private List<CommandDescriptor> items = GetCommandDescriptors();

        /// <summary>
        /// Get a command descriptor by name.
        /// </summary>
        public CommandDescriptor GetDescriptor(string name)
        {
            // The match ignores case under the current culture, so "config" finds "Config". The
            // method returns null when no descriptor matches.
            return items.FirstOrDefault(i => i.CommandName.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Return all command descriptors.
        /// </summary>
        public IEnumerable<CommandDescriptor> Items { get { return items; } }
    }
}
