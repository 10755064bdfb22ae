/*
 * Drives one run of the tool. It builds services and a logger, creates a command-line application
 * with one subcommand per discovered descriptor, parses the arguments, and then runs the
 * subcommand the parser selected. Parsing and running are separate steps: a subcommand's OnExecute
 * only records itself through SetSelectedCommand, and Run executes it after Execute returns. The
 * exit code is 0 for success, help, version or no command, and 1 for a failed command or any
 * exception.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using McMaster.Extensions.CommandLineUtils;

using Microsoft.Extensions.DependencyInjection;
using System;
using Microsoft.Extensions.Logging;
using System.Reflection;
using System.Security.Principal;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public class ConsoleApplicationController
    {
        public ILogger Logger { get; private set; }

        public IServiceProvider ServiceProvider { get; private set; }
    
        internal ConsoleCommand SelectedCommand { get; private set; }


        public int Run(string[] args)
        {
            try
            {
                // Services must exist before SetLogger and CreateCommands, because both resolve
                // from ServiceProvider.
                SetupServices();
                SetLogger();

                var app = CreateApplication();
                CreateCommands(app);

                // The application is built with throwOnUnexpectedArg true, so unknown arguments
                // throw here and reach Critical, which returns 1.
                app.Execute(args);

                if (SelectedCommand != null)
                {
                    // ConsoleCommand.Run catches its own exceptions and returns a failed result,
                    // so command failures go to Error, not Critical.
                    var result = SelectedCommand.Run();

                    if (result.Sucess)
                    {
                        return Success();
                    }
                    else
                    {
                        return Error(result.Message);
                    }
                }
                else
                {
                    // No subcommand was chosen. Help is shown unless help or version output was
                    // already produced, and the exit code stays 0.
                    if (!app.IsShowingInformation)
                    {
                        app.ShowHelp();
                    }
                }

                return 0;              
            }
            catch (Exception ex)
            {
                return Critical(ex);
            }

        }


        public void SetLogger()
        {
            Logger = ServiceProvider.GetRequiredService<ILoggerFactory>()
                .CreateLogger<ConsoleApplicationController>();

        }

        /// <summary>
        /// Writes to standard error when the failure happened before SetLogger assigned a logger,
        /// for example while building services.
        /// </summary>
        private int Critical(Exception ex)
        {
            if (Logger != null)
            {
                Logger.LogCritical(ex, ex.Message);
            }
            else
            {
                Console.Error.WriteLine(ex.Message);
            }

            return 1;
        }

        private int Error(string error)
        {
            if (Logger != null)
            {
                Logger.LogError(error);
            }
            else
            {
                Console.Error.WriteLine(error);
            }

            return 1;
        }

        private int Success()
        {
            Logger?.LogInformation("Done.");
            return 0;
        }

        public CommandLineApplication CreateApplication()
        {
            // True makes the application throw on unexpected arguments.
            var app = new CommandLineApplication(true);
            // Short names such as "-au" are whole option names, not clustered one-letter flags.
            app.ClusterOptions = false;
            var assembly = GetType().GetTypeInfo().Assembly;

            app.Name = assembly.GetName().Name;
            app.FullName = "EstimatorFLEX Reports Server Manager.";
            app.Description = "This tool allows you to manage EstimatorFLEX Reports Server.";

            // The version shown by --version comes from the assembly's file version attribute.
            string version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;

            app.VersionOption("-v|--version", version).Description = "Shows the version information.";
            app.HelpOption("-?|-h|--help").Description = "Shows this help information.";

            return app;
        }   

  
        private void SetupServices()
        {
            ServiceProvider = new ServiceCollection()
                .AddServices()
                .BuildServiceProvider();

            ServiceProvider.Configure();
        }

        public void CreateCommands(CommandLineApplication app)
        {         
            var manager = ServiceProvider.GetRequiredService<ICommandDescriptorManager>();

            foreach (var descriptor in manager.Items)
            {
                var command = new ConsoleCommand(ServiceProvider, descriptor);
                // Each command receives this controller so its OnExecute can report that it was
                // selected.
                command.Configure(app, this);
            }
        }

        internal void SetSelectedCommand(ConsoleCommand command)
        {
            SelectedCommand = command;
        }
    }
}
