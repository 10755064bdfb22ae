/*
 * Binds a descriptor parameter to a command-line option. The option takes a value only when the
 * parameter requires an argument; otherwise it is a plain flag.
 */
using Microsoft.Extensions.Logging;
using McMaster.Extensions.CommandLineUtils;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public class ConsoleApplicationCommandOption : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandOption(ILogger logger, CommandParameter source) : base(logger, source)
        {
        }

        public CommandOption Option { get; private set; }

        public override void Configure(CommandLineApplication app)
        {
            // For example, "-l|--lifetime <minutes>" with RequiresArgument becomes a SingleValue
            // option. A parameter without RequiresArgument becomes a NoValue flag.
            Option = app.Option(Source.Template, Source.Description, Source.RequiresArgument ? CommandOptionType.SingleValue : CommandOptionType.NoValue);
        }

        protected override void AssignParameterValueCore(ICommandContext context, string value)
        {
            // A flag that is absent is skipped, which leaves the context value unchanged. A flag
            // that is present is assigned null, because flags carry no text.
            if (!Option.HasValue() && !Source.RequiresArgument) { return; }
            base.AssignParameterValueCore(context, Source.RequiresArgument ? value : null);
        }

        public override string GetValue() 
        {
            // Returns null when the option is absent, so AssignParameterValue can decide whether
            // to request a value instead.
            if (!Option.HasValue())
            {
                return null;
            }
            return Option.Value();
        }
    }
}
