/*
 * Binds a descriptor parameter to a positional command-line argument. Configure must run before
 * parsing. Until then Argument is null, and GetValue returns null.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using McMaster.Extensions.CommandLineUtils;

using Microsoft.Extensions.Logging;


namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public class ConsoleApplicationCommandArgument : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandArgument(ILogger logger, CommandParameter source)
            : base(logger, source)
        { }

        public CommandArgument Argument { get; private set; }
        
        public override void Configure(CommandLineApplication app)
        {
            // DisplayName serves as the argument's name in help output.
            Argument = app.Argument(Source.DisplayName, Source.Description);
        }

        public override string GetValue()
        {
            return Argument?.Value;
        }
    }
}
