/*
 * Gives the base command factory every non-abstract type in this assembly that implements
 * ICommand, such as ConfigCommand. Adding a new command class here therefore needs no registration
 * of its own.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public sealed class CommandFactory : CommandFactoryCore
    {
        public CommandFactory(IServiceProvider serviceProvider) : base(serviceProvider) { }

        public override IEnumerable<Type> GetCommandTypesCore()
        {
            var assembly = typeof(CommandFactory).GetTypeInfo().Assembly;
            return assembly.GetTypes().Where(t => t.GetTypeInfo().ImplementedInterfaces
                    .Any(i => i == typeof(ICommand))
                    && t.GetTypeInfo().IsAbstract == false);
        }
    }
}
