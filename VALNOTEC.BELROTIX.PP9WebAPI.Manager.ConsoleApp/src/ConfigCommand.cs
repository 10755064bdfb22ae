/*
 * Carries out the config command. It reads the server name, port and registration key that the
 * parameters stored in the command context, and passes them to WebConfigManager.Update. Any
 * exception becomes a failed CommandResult carrying the exception and its message, so the
 * controller reports it as an error instead of the process crashing.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using System;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    internal class ConfigCommand : ICommand
    {
        public ConfigCommand(IServiceProvider serviceProvider)
        {

        }

        public CommandResult Run(ICommandContext context)
        {
            string ConnectForWebServerName = context.GetContextData<string>(ServerNameCommandParameter.Name);
            int ConnectForWebPortNumber = context.GetContextData<int>(PortNumberCommandParameter.Name);
            string ConnectForWebRegistrationKey = context.GetContextData<string>(RegistrationKeyCommandParameter.Name);

            try
            {
                WebConfigManager manager = new WebConfigManager();
                // The port is held as an int in the context, but Update takes it as text.
                manager.Update(ConnectForWebServerName, ConnectForWebPortNumber.ToString(), ConnectForWebRegistrationKey);
            }
            catch (Exception ex)
            {
                return new CommandResult { Error = ex, Message = ex.Message, Sucess = false };
            }

            return new CommandResult { Sucess = true };
        }
    }
}
