/*
 * Wraps one descriptor as a subcommand and later runs it. Configure registers the lowercased name,
 * the help option and one console binding per descriptor parameter. Run is called after parsing:
 * it builds a context seeded from stored settings, overwrites it with parsed or requested
 * parameter values, and invokes the command through CommandInvoker.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public class ConsoleCommand
    {
        private CommandDescriptor descriptor;
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Filled only inside the Configure callback, so it stays empty if Configure never ran.
        /// </summary>
        private List<ConsoleApplicationCommandParameter> parameters;
        private ILogger logger;

        public ConsoleCommand(IServiceProvider serviceProvider, CommandDescriptor descriptor)
        {
            this.descriptor = descriptor;
            this.serviceProvider = serviceProvider;
            // Log entries use the ConsoleApplicationController category, so they appear under the
            // same category as the controller's entries.
            this.logger = GetLogger();
            this.parameters = new List<ConsoleApplicationCommandParameter>();
        }

        public void Configure(CommandLineApplication app, ConsoleApplicationController controller)
        {
            // The name is lowercased, so "Config" is typed as "config".
            app.Command(descriptor.CommandName.ToLower(), command =>
            {             
                command.Description = descriptor.CommandDescription;
                command.HelpOption("-?|-h|--help").Description = "Shows this help.";

                AddParameters(command);

                // Only records the selection and returns 0. The controller runs the command and
                // decides the real exit code.
                command.OnExecute(() => { controller.SetSelectedCommand(this); return 0; });

            }, throwOnUnexpectedArg: true);
        }

        private void AddParameters(CommandLineApplication command)
        {
            foreach (var parameter in descriptor.Parameters)
            {
                var item = ConsoleApplicationCommandParameter.Create(logger, parameter);
                item.Configure(command);

                parameters.Add(item);
            }
        }

        public CommandResult Run()
        {
            try
            {
                var context = new AppSettingsCommandContext(descriptor.CommandName);
                LogInformation(context.GetPreInitializeMessage());
                // Initialize runs before the parameter values are assigned, so stored settings act
                // as defaults and command-line values override them.
                context.Initialize();

                AssignParameterValues(context);

                return serviceProvider.GetRequiredService<CommandInvoker>().Invoke(context);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed URL check, becomes a failed result with its
                // message.
                return new CommandResult { Sucess = false, Message = ex.Message };
            }
        }


        private void LogInformation(string message)
        {
            logger?.LogInformation(message);
        }

        private ILogger<ConsoleApplicationController> GetLogger()
        {
            return serviceProvider.GetRequiredService<ILoggerFactory>()
                .CreateLogger<ConsoleApplicationController>();
        }

        private void AssignParameterValues(CommandContext context)
        {
            foreach (var parameter in parameters)
            {
                // Only parameters that the context reports as supported receive a value.
                if (parameter.IsSupported(context))
                {
                    parameter.AssignParameterValue(context);
                }
            }
        }

    }
}
