using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    /// <summary>
    /// Represents a command factory.
    /// </summary>
    public sealed class CommandFactory : CommandFactoryCore
    {
        public CommandFactory(IServiceProvider serviceProvider)
            : base(serviceProvider)
        { }

        /// <summary>
        /// Get all command types defined in the current assembly.
        /// </summary>
        public override IEnumerable<Type> GetCommandTypesCore()
        {
            // Any concrete class in this assembly that implements ICommand counts as a command
            // type, so a new command only needs to implement the interface.
            return typeof(CommandFactory)
                .GetTypeInfo()
                .Assembly.GetTypes()
                .Where(t => t.GetTypeInfo().ImplementedInterfaces.Any(i => i == typeof(ICommand))
                    && !t.GetTypeInfo().IsAbstract);
        }
    }
}
