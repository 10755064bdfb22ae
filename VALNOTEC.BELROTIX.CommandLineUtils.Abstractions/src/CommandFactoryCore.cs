/*
 * Builds commands by reflection: the derived class supplies the candidate types once at
 * construction, and Create maps a command name to one of them and constructs it with the stored
 * service provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
    public abstract class CommandFactoryCore : ICommandFactory
    {
        private IServiceProvider serviceProvider;

        private List<Type> commandTypes; 

        public CommandFactoryCore(IServiceProvider serviceProvider)
        {
            // This runs from the base constructor, before any derived constructor body, so the
            // derived override cannot rely on fields that its constructor sets.
            commandTypes = GetCommandTypesCore().ToList();

            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
        }

        private Type GetCommandType(string commandName)
        {
            return commandTypes.Single(c => c.Name.Equals(commandName, StringComparison.CurrentCultureIgnoreCase));
        }

        public ICommand Create(string commandName, ICommandContext context)
        {
            // "deploy" becomes "deployCommand", which matches a type named DeployCommand; Single
            // throws when no type or several types match.
            commandName = commandName + "Command";

            // The type needs a constructor taking the provider; a type that does not implement
            // ICommand yields null from the as cast.
            return Activator.CreateInstance(GetCommandType(commandName), new object[] { serviceProvider }) as ICommand;
        }

        public abstract IEnumerable<Type> GetCommandTypesCore();
    }
}
