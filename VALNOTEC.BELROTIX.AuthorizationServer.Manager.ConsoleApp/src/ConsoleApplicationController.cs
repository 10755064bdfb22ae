/*
 * Drives one run of the tool. Run builds the service provider and the logger, creates the
 * command-line application, and adds one subcommand per descriptor. It then parses the arguments.
 * Parsing only records which command was chosen, through SetSelectedCommand. The chosen command's
 * real work runs after Execute returns, with its result turned into an exit code. The exit code is
 * 0 on success or when help or version was shown, and 1 on any error. Any exception, including
 * argument-parsing failures, ends in Critical.
 */
using System;
using System.Reflection;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using McMaster.Extensions.CommandLineUtils;

using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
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
                SetupServices();
                // SetLogger reads ServiceProvider, so it must come after SetupServices.
                SetLogger();

                var app = CreateApplication();
                CreateCommands(app);
                // When a subcommand matches, its OnExecute callback stores it in SelectedCommand.
                // Help and version requests leave SelectedCommand null.
                app.Execute(args);

                if (SelectedCommand != null)
                {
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

                // Running with no subcommand, for example with no arguments at all, prints help
                // and returns 0. The check avoids printing help a second time after "-h" or
                // "--version".
                if (!app.IsShowingInformation)
                {
                    app.ShowHelp();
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
            Logger = ServiceProvider.GetRequiredService<ILoggerFactory>().CreateLogger<ConsoleApplicationController>();
        }

        private int Critical(Exception ex)
        {
            // Logger is still null if the failure happened in SetupServices or in SetLogger
            // itself, so the message goes to stderr instead.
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
            // Unexpected arguments make parsing throw. That exception reaches the catch in Run and
            // produces exit code 1.
            var app = new CommandLineApplication(throwOnUnexpectedArg: true);
            // Short names such as "-au" are whole option names, not clustered one-letter flags.
            app.ClusterOptions = false;

            var assembly = GetType().GetTypeInfo().Assembly;
            app.Name = assembly.GetName().Name;
            app.FullName = "BELROTIX FLEX Authorization Manager.";
            app.Description = "This tool allows you to manage BELROTIX FLEX Authorization.";
            // This requires the assembly to carry an AssemblyFileVersionAttribute. Without it,
            // reading Version throws, and Run reports the failure as Critical.
            var version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            var versionOption = app.VersionOption("-v|--version", version);
            versionOption.Description = "Shows the version information.";

            var help = app.HelpOption("-?|-h|--help");
            help.Description = "Shows this help information.";

            return app;
        }

        void SetupServices()
        {
            var services = new ServiceCollection();
            services.AddServices();
            ServiceProvider = services.BuildServiceProvider();
            ServiceProvider.Configure();
        }

        /// <summary>
        /// Each descriptor gets its own ConsoleCommand, which receives this controller so that
        /// parsing can report the selected command back.
        /// </summary>
        public void CreateCommands(CommandLineApplication app)
        {
            var manager = ServiceProvider.GetRequiredService<ICommandDescriptorManager>();
            foreach (var descriptor in manager.Items)
            {
                var consoleCommand = new ConsoleCommand(ServiceProvider, descriptor);
                consoleCommand.Configure(app, this);
            }
        }

        /// <summary>
        /// This is called from the subcommand's OnExecute callback while app.Execute is running.
        /// </summary>
        internal void SetSelectedCommand(ConsoleCommand command)
        {
            SelectedCommand = command;
        }
    }
}
