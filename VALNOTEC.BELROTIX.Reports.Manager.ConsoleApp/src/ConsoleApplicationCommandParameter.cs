/*
 * Base for console bindings of descriptor parameters. Create picks the option or argument form,
 * and Configure registers it before parsing. After parsing, AssignParameterValue takes the parsed
 * text, replaces it with a requested value when the descriptor asks for one, and passes the result
 * to the context.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

using McMaster.Extensions.CommandLineUtils;

using Microsoft.Extensions.Logging;


namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public abstract class ConsoleApplicationCommandParameter : ConsoleApplicationCommandParameterCore
    {
        private ILogger Logger;

        public abstract void Configure(CommandLineApplication app);
        public abstract string GetValue();

        public ConsoleApplicationCommandParameter(ILogger logger, CommandParameter source)
            : base(source)
        {
            Logger = logger;
        }

        /// <summary>
        /// IsOption on the descriptor parameter decides the form. Every parameter that is not an
        /// option becomes a positional argument.
        /// </summary>
        public static ConsoleApplicationCommandParameter Create(ILogger logger, CommandParameter parameter)
        {
            if (parameter.IsOption)
            {
                return new ConsoleApplicationCommandOption(logger, parameter);
            }
                
            return new ConsoleApplicationCommandArgument(logger, parameter);
        }

        public void AssignParameterValue(ICommandContext context)
        {
            var value = GetValue();

            // When the descriptor decides the parsed value must be requested,
            // RequestParameterValue's result replaces it.
            if (Source.ShouldRequestValue(value))
            {       
                value = RequestParameterValue(context);
            }
            else if (Source.HasSecurityWarningMessage)
            {
                Logger.LogWarning(Source.SecurityWarningMessage);
            }

            AssignParameterValueCore(context, value);
        }
    }
}
