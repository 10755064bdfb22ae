/*
 * Wraps one command descriptor as a subcommand of the console application. Configure registers the
 * subcommand under the lower-cased command name, with a help option, one console parameter for
 * each descriptor parameter, and an OnExecute callback that marks this command as selected. Run
 * later builds an AppSettingsCommandContext and fills it with the stored settings. It then
 * overlays the values given on the command line or requested from the user. Finally it invokes the
 * command through CommandInvoker and returns the result. The parameters list is shared state:
 * AddParameters fills it, and AssignParameterValues reads it.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System;
using McMaster.Extensions.CommandLineUtils;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public class ConsoleCommand
    {
        CommandDescriptor descriptor;
        IServiceProvider serviceProvider;
        List<ConsoleApplicationCommandParameter> parameters;
        ILogger logger;

        public ConsoleCommand(IServiceProvider serviceProvider, CommandDescriptor descriptor)
        {
            this.descriptor = descriptor;
            this.serviceProvider = serviceProvider;
            // The logger is resolved in the constructor, so the service provider must already have
            // ILoggerFactory registered when commands are created.
            this.logger = GetLogger();
            this.parameters = new List<ConsoleApplicationCommandParameter>();
        }

        public void Configure(CommandLineApplication app, ConsoleApplicationController controller)
        {
            app.Command(descriptor.CommandName.ToLower(), command =>
            {
                command.Description = descriptor.CommandDescription;
                command.HelpOption("-?|-h|--help").Description = "Shows this help information.";

                AddParameters(command);

                command.OnExecute(() =>
                {
                    // Only the selection is recorded here, and the callback returns 0. The
                    // controller calls Run itself after parsing finishes.
                    controller.SetSelectedCommand(this);
                    return 0;
                });
            }, true);
        }

        private void AddParameters(CommandLineApplication command)
        {
            foreach (var item in descriptor.Parameters)
            {
                var parameter = ConsoleApplicationCommandParameter.Create(logger, item);
                parameter.Configure(command);
                parameters.Add(parameter);
            }
        }

        public CommandResult Run()
        {
            try
            {
                var context = new AppSettingsCommandContext(descriptor.CommandName);
                LogInformation(context.GetPreInitializeMessage());
                // The stored settings must be loaded before values are assigned. Parameters read
                // their defaults from the context, and command-line values must override stored
                // ones, not the other way round.
                context.Initialize();
                AssignParameterValues(context);

                var invoker = serviceProvider.GetRequiredService<CommandInvoker>();
                return invoker.Invoke(context);
            }
            catch (Exception ex)
            {
                // Errors from loading or assigning values, such as an ArgumentException for an
                // invalid lifetime, become a failed result that carries only the message.
                return new CommandResult { Sucess = false, Message = ex.Message };
            }
        }

        private void LogInformation(string message)
        {
            logger?.LogInformation(message);
        }

        private ILogger<ConsoleApplicationController> GetLogger()
        {
            return serviceProvider.GetRequiredService<ILoggerFactory>().CreateLogger<ConsoleApplicationController>();
        }

        private void AssignParameterValues(CommandContext context)
        {
            foreach (var parameter in parameters)
            {
                if (parameter.IsSupported(context))
                {
                    parameter.AssignParameterValue(context);
                }
            }
        }
    }
}
