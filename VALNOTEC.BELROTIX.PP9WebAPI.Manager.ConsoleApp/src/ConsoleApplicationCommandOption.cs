/*
 * Binds a CommandParameter to a named option built from its template, for example "-p|--port
 * <portnumber>". Parameters that require an argument take a single value, and all others become
 * flags. Configure must run before GetValue or AssignParameterValueCore, because both read Option.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public class ConsoleApplicationCommandOption : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandOption(ILogger logger, CommandParameter source) : base(logger, source)
        {
        }

        public CommandOption Option { get; private set; }

        public override void Configure(CommandLineApplication app)
        {
            this.Option = app.Option(Source.Template, Source.Description, Source.RequiresArgument ? CommandOptionType.SingleValue : CommandOptionType.NoValue);
        }

        protected override void AssignParameterValueCore(ICommandContext context, string value)
        {
            // An absent flag leaves the context untouched, while a present flag is assigned with a
            // null value because it carries no text.
            if (!Option.HasValue() && !Source.RequiresArgument)
                return;
            base.AssignParameterValueCore(context, Source.RequiresArgument ? value : null);
        }

        public override string GetValue()
        {
            if (!Option.HasValue())
                return null;
            return Option.Value();
        }
    }
}
