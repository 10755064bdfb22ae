/*
 * Binds a descriptor parameter to a named command-line option. Configure must run before the other
 * members, because they call Option.HasValue on the option it creates.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using McMaster.Extensions.CommandLineUtils;

using Microsoft.Extensions.Logging;


namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public class ConsoleApplicationCommandOption : ConsoleApplicationCommandParameter
    {
        public ConsoleApplicationCommandOption(ILogger logger, CommandParameter source)
            : base(logger, source)
        { }

        public CommandOption Option { get; private set; }

        public override void Configure(CommandLineApplication app)
        {
            // A parameter that needs an argument, such as "-a|--appurl <URL>", becomes a
            // SingleValue option. Any other parameter becomes a bare flag.
            Option = app.Option(Source.Template, Source.Description, Source.RequiresArgument ? CommandOptionType.SingleValue : CommandOptionType.NoValue);
        }

        protected override void AssignParameterValueCore(ICommandContext context, string value)
        {
            // A flag that was not given leaves the context untouched.
            if (!Option.HasValue() && !Source.RequiresArgument)
            {
                return;
            }

            // A flag carries no text, so it passes null. Only options that take an argument
            // forward the parsed or requested value.
            base.AssignParameterValueCore(context, Source.RequiresArgument ? value : null);
        }

        public override string GetValue()
        {
            // Returns null when the option was absent, which lets AssignParameterValue decide
            // whether to request a value.
            if (!Option.HasValue())
            {
                return null;
            }

            return Option.Value();
        }
    }
}
