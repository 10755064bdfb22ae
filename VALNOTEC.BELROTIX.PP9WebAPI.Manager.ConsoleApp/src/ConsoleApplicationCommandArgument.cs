/*
 * Binds a CommandParameter to a positional command-line argument. Configure registers it on the
 * subcommand using the parameter's display name and description. GetValue then returns the parsed
 * text, or null if Configure never ran or no value was given.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public class ConsoleApplicationCommandArgument : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandArgument(ILogger logger, CommandParameter source) : base(logger, source)
        {
        }

        public CommandArgument Argument { get; private set; }

        public override void Configure(CommandLineApplication app)
        {
            this.Argument = app.Argument(Source.DisplayName, Source.Description, false);
        }

        public override string GetValue()
        {
            return Argument?.Value;
        }
    }
}
