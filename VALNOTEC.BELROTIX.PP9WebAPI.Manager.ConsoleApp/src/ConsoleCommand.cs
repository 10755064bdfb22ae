/*
 * Connects one CommandDescriptor to the command line and runs it. Configure adds a lower-cased
 * subcommand whose parameters come from the descriptor; each is wrapped by
 * ConsoleApplicationCommandParameter.Create and kept in parameters. The subcommand's execute
 * handler only marks this command as selected on the controller. Run later creates a
 * WebConfigCommandContext, seeds it with the current configuration, assigns parameter values in
 * descriptor order, and passes the context to a CommandInvoker taken from the service provider.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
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
            this.logger = GetLogger();
            this.parameters = new List<ConsoleApplicationCommandParameter>();
        }

        public void Configure(CommandLineApplication app, ConsoleApplicationController controller)
        {
            // Because of the lower-casing, the "Config" descriptor is typed as "config" on the
            // command line.
            app.Command(descriptor.CommandName.ToLower(), (command) =>
            {
                command.Description = descriptor.CommandDescription;
                command.HelpOption("-?|-h|--help");
                AddParameters(command, controller.Logger);

                command.OnExecute(() =>
                {
                    controller.SetSelectedCommand(this);
                    return 0;
                });
            });
        }

        private void AddParameters(CommandLineApplication command, ILogger logger)
        {
            foreach (var par in descriptor.Parameters)
            {
                var p = ConsoleApplicationCommandParameter.Create(logger, par);
                p.Configure(command);
                parameters.Add(p);
            }
        }

        public CommandResult Run()
        {
            try
            {
                var context = new WebConfigCommandContext(descriptor.CommandName);
                LogInformation(context.GetPreInitializeMessage());
                // Initialize must come before value assignment so that parameter defaults can read
                // the current settings from the context.
                context.Initialize();
                AssignParameterValues(context);
                return serviceProvider.GetRequiredService<CommandInvoker>().Invoke(context);
            }
            catch (Exception ex)
            {
                // Unlike the failure result from ConfigCommand, this one carries only the message
                // and not the exception.
                return new CommandResult { Sucess = false, Message = ex.Message };
            }
        }

        void LogInformation(string message)
        {
            logger?.LogInformation(message);
        }

        private ILogger<ConsoleApplicationController> GetLogger()
        {
            return serviceProvider.GetRequiredService<ILoggerFactory>()
                .CreateLogger<ConsoleApplicationController>();
        }

        void AssignParameterValues(CommandContext context)
        {
            foreach (ConsoleApplicationCommandParameter p in this.parameters)
            {
                // Parameters whose IsSupported returns false for this context are skipped and keep
                // whatever value Initialize stored.
                if (p.IsSupported(context))
                    p.AssignParameterValue(context);
            }
        }
    }
}
