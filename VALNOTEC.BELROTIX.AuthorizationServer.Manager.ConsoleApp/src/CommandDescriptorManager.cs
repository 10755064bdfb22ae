/*
 * Finds every CommandDescriptor subclass in this assembly and creates one instance of each through
 * its parameterless constructor. It then looks them up by command name, ignoring case. The list is
 * built when the manager is constructed. The manager is registered as a singleton, so the
 * reflection scan runs once per service provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public sealed class CommandDescriptorManager : ICommandDescriptorManager
    {
        readonly List<CommandDescriptor> items = GetCommandDescriptors();

        static List<CommandDescriptor> GetCommandDescriptors()
        {
            var result = new List<CommandDescriptor>();

            var commandDescriptorTypes = typeof(CommandDescriptorManager).GetTypeInfo()
                .Assembly.GetTypes()
                .Where(t => t.GetTypeInfo().IsSubclassOf(typeof(CommandDescriptor)));

            foreach (var item in commandDescriptorTypes)
            {
                CommandDescriptor instance = null;
                try
                {
                    // If a descriptor constructor throws, Activator wraps the error in a
                    // TargetInvocationException. Rethrowing the inner exception shows the
                    // constructor's own error to the caller.
                    instance = Activator.CreateInstance(item) as CommandDescriptor;
                }
                catch (Exception ex)
                {
                    throw ex.InnerException;
                }

                result.Add(instance);
            }

            return result;
        }

        public CommandDescriptor GetDescriptor(string name)
        {
            // Returns null when no descriptor matches. If two descriptors share a name, the first
            // one in the list wins.
            return items.FirstOrDefault(i => i.CommandName.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        }

        public IEnumerable<CommandDescriptor> Items { get { return items; } }
    }
}
