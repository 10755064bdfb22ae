/*
 * Supplies CommandFactoryCore with the command types it can build. These are the non-abstract
 * types in this assembly whose implemented interfaces include ICommand, such as ConfigCommand,
 * found by scanning the assembly at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class CommandFactory : CommandFactoryCore
    {
        public CommandFactory(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override IEnumerable<Type> GetCommandTypesCore()
        {
            return typeof(CommandFactory).GetTypeInfo().Assembly.GetTypes().Where(t => t.GetTypeInfo().ImplementedInterfaces.Any(i => i == typeof(ICommand)) && !t.GetTypeInfo().IsAbstract);
        }
    }
}
