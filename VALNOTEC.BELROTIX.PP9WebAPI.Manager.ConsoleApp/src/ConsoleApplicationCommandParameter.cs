/*
 * Base for the console-side wrappers that connect a CommandParameter to McMaster command-line
 * parsing. Create picks an option wrapper or an argument wrapper from IsOption. After parsing,
 * AssignParameterValue reads the raw value and lets the parameter decide whether to request one
 * instead. It then passes the result on to the shared assignment logic.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public abstract class ConsoleApplicationCommandParameter : ConsoleApplicationCommandParameterCore
    {
        private ILogger Logger;

        public abstract void Configure(CommandLineApplication app);
        public abstract string GetValue();

        public ConsoleApplicationCommandParameter(ILogger logger, CommandParameter source)
            : base(source)
        {
            this.Logger = logger;
        }

        public static ConsoleApplicationCommandParameter Create(ILogger logger, CommandParameter parameter)
        {
            if (parameter.IsOption)
                return new ConsoleApplicationCommandOption(logger, parameter);
            return new ConsoleApplicationCommandArgument(logger, parameter);
        }

        public void AssignParameterValue(ICommandContext context)
        {
            var value = this.GetValue();

            if (Source.ShouldRequestValue(value))
                value = RequestParameterValue(context);
            else if (Source.HasSecurityWarningMessage)
                Logger.LogWarning(Source.SecurityWarningMessage);

            AssignParameterValueCore(context, value);
        }
    }
}
