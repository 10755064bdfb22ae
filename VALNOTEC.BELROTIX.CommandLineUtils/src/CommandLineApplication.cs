/*
 * Wraps a library command-line application and passes configuration, parsing and help calls to it,
 * handing back wrapper types for options and arguments. Callers set the name, options, arguments,
 * subcommands and an execute callback, then call Execute, which parses the input and runs that
 * callback. Option and argument wrappers point at the same library objects, so their values can be
 * read inside the callback.
 */
using System;
using McMaster.Extensions.CommandLineUtils;
namespace VALNOTEC.BELROTIX.CommandLineUtils
{
    public class CommandLineApplication
    {
        private McMaster.Extensions.CommandLineUtils.CommandLineApplication app;
        public CommandLineApplication()
        {
            // Unexpected arguments are rejected by the library rather than collected, so an
            // unknown flag makes Execute fail instead of being ignored.
            app = new McMaster.Extensions.CommandLineUtils.CommandLineApplication(throwOnUnexpectedArg: true);
        }


        /// <summary>
        /// Wraps an application the library already created and registered as a subcommand, instead
        /// of building a new root application.
        /// </summary>
        internal CommandLineApplication(McMaster.Extensions.CommandLineUtils.CommandLineApplication parent)
        {
            app = parent;
        }

        public bool IsShowingInformation {
            get { return app.IsShowingInformation; }
        }

        public string Name
        {
            get { return app.Name; }
            set { app.Name = value; }
        }
        public string FullName
        {
            get { return app.FullName; }
            set { app.FullName = value; }
        }
        public string Description
        {
            get { return app.Description; }
            set { app.Description = value; }
        }

        public CommandOption Option(string template, string description, bool requiresArgument)
        {
            // True maps to a single-value option and false to a flag; for example, with true
            // "-o|--output" accepts "-o file", while with false "-v" is a switch tested with
            // HasValue.
            return new CommandOption(app.Option(template, 
                description,
                 requiresArgument ? CommandOptionType.SingleValue : CommandOptionType.NoValue));
        }

        public CommandArgument Argument(string name, string description)
        {
            return new CommandArgument(app.Argument(name, description));
        }
        
        public int Execute(string[] args)
        {
                return app.Execute(args);
        }

        public void ShowHelp()
        {
                app.ShowHelp();
        }

        public void VersionOption(string template, string shortFromVersion)
        {
            app.VersionOption(template, shortFromVersion, null);
        }

        public void Command(string name, Action<CommandLineApplication> configuration, bool throwOnUnexpectedArg = true)
        {
            // The library registers the subcommand with an empty configurator, and the caller's
            // configuration then runs against this wrapper, so the options and callbacks it adds
            // land on the subcommand.
            var subcmd = new CommandLineApplication(app.Command(name, 
                _ => {}, 
                throwOnUnexpectedArg)
            );
            configuration(subcmd);
            
            subcmd.app.Commands.Find(c => c.Name == name);
        }

        public void OnExecute(Func<int> invoke)
        {
            app.OnExecute(invoke);
        }

        public void HelpOption(string template)
        {
            app.HelpOption(template);
        }
    }
}
