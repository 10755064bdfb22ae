/*
 * Drives one run of the tool. Run builds a fresh service provider, takes a logger from it, and
 * creates the root CommandLineApplication with one subcommand per discovered descriptor before
 * parsing the arguments. During parsing, a matched subcommand only records itself through
 * SetSelectedCommand, and the real work runs afterwards through the selected ConsoleCommand.
 * Results map to exit codes: 0 for success or when help is shown, and 1 for a failed command or
 * any exception.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Reflection;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public class ConsoleApplicationController
    {
        public ILogger Logger { get; private set; }

        public IServiceProvider ServiceProvider { get; set; }

        internal ConsoleCommand SelectedCommand { get; private set; }

        public int Run(string[] args)
        {
            try
            {
                // Cleared first so that a previous Run on the same controller cannot leave a
                // command selected.
                SelectedCommand = null;
                SetupServices();
                // SetLogger needs the provider built by SetupServices, and it must come before
                // CreateCommands, whose subcommand setup passes controller.Logger to the parameter
                // wrappers.
                SetLogger();

                var app = CreateApplication();
                CreateCommands(app);

                // Parsing errors, such as an unexpected argument while throwOnUnexpectedArg is
                // set, throw here and end in Critical with exit code 1.
                app.Execute(args);
                if (SelectedCommand != null)
                {
                    var result = SelectedCommand.Run();
                    if (result.Sucess)
                        return Success();
                    return Error(result.Message);
                }
                else
                {
                    // When help or version options were given, their output has already been
                    // written; otherwise, with no subcommand matched, help is printed.
                    if (!app.IsShowingInformation)
                        app.ShowHelp();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                return Critical(ex);
            }
        }

        public void SetLogger()
        {
            this.Logger = ServiceProvider.GetRequiredService<ILoggerFactory>()
                .CreateLogger<ConsoleApplicationController>();
        }

        /// <summary>
        /// Critical and Error fall back to standard error when the failure happened before
        /// SetLogger assigned Logger.
        /// </summary>
        private int Critical(Exception ex)
        {
            if (Logger != null)
                Logger.LogCritical(ex, ex.Message);
            else
                Console.Error.WriteLine(ex.Message);
            return 1;
        }

        private int Error(string error)
        {
            if (Logger != null)
                Logger.LogError(error);
            else
                Console.Error.WriteLine(error);
            return 1;
        }

        private int Success()
        {
            this.Logger?.LogInformation("Done.");
            return 0;
        }

        public CommandLineApplication CreateApplication()
        {
            var app = new CommandLineApplication(throwOnUnexpectedArg: true);
            // Short names such as "-au" are whole option names, not clustered one-letter flags.
            app.ClusterOptions = false;
            var assembly = this.GetType().GetTypeInfo().Assembly;
            app.Name = assembly.GetName().Name;
            app.FullName = "BELROTIX Connect for Web configuration tool.";
            app.Description = "This console application lets you configure BELROTIX Connect for Web.";
            // The --version text comes from the assembly's file version attribute.
            var version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            app.VersionOption("-v|--version", version);
            app.HelpOption("-?|-h|--help");
            return app;
        }

        private void SetupServices()
        {
            var services = new ServiceCollection();
            services.AddServices();
            ServiceProvider = services.BuildServiceProvider();

            this.ServiceProvider.Configure();
        }

        public void CreateCommands(CommandLineApplication app)
        {
            var commandDescriptorManager = ServiceProvider.GetRequiredService<ICommandDescriptorManager>();
            foreach (var descriptor in commandDescriptorManager.Items)
            {
                var command = new ConsoleCommand(ServiceProvider, descriptor);
                command.Configure(app, this);
            }
        }

        internal void SetSelectedCommand(ConsoleCommand command)
        {
            SelectedCommand = command;
        }
    }
}
