/*
 * Binds a descriptor parameter that is not an option to a single positional command-line argument.
 * Until Configure has run, Argument is null and GetValue returns null.
 */
using Microsoft.Extensions.Logging;
using McMaster.Extensions.CommandLineUtils;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public class ConsoleApplicationCommandArgument : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandArgument(ILogger logger, CommandParameter source) : base(logger, source)
        {
        }

        public CommandArgument Argument { get; private set; }

        public override void Configure(CommandLineApplication app)
        {
            Argument = app.Argument(Source.DisplayName, Source.Description, multipleValues: false);
        }

        public override string GetValue()
        {
            return Argument?.Value;
        }
    }
}
