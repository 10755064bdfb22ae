/*
 * Finds every CommandDescriptor subclass in this assembly by reflection, creates one instance of
 * each with its parameterless constructor, and keeps them in a list built when the manager is
 * constructed. GetDescriptor looks a command up by name, and Items exposes the whole list, which
 * the controller walks to register one console subcommand per descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class CommandDescriptorManager : ICommandDescriptorManager
    {
        readonly List<CommandDescriptor> items = GetCommandDescriptors();

        private static List<CommandDescriptor> GetCommandDescriptors()
        {
            var output = new List<CommandDescriptor>();
            var types = typeof(CommandDescriptorManager).GetTypeInfo().Assembly
                .GetTypes().Where(t => t.GetTypeInfo().IsSubclassOf(typeof(CommandDescriptor)));
            foreach (var type in types)
            {
                CommandDescriptor commandDescriptor = null;
                try
                {
                    commandDescriptor = Activator.CreateInstance(type) as CommandDescriptor;
                }
                catch (Exception ex)
                {
                    // Activator wraps constructor exceptions in a TargetInvocationException, so
                    // rethrowing the inner exception surfaces the descriptor's own error.
                    throw ex.InnerException;
                }
                output.Add(commandDescriptor);
            }
            return output;
        }

        public CommandDescriptor GetDescriptor(string name)
        {
            return items.FirstOrDefault(i => i.CommandName.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        }

        public IEnumerable<CommandDescriptor> Items => items;
    }
}
