/*
 * Base for the console-side wrapper of a descriptor parameter. Create picks an option or a
 * positional argument depending on IsOption. Configure registers the wrapper with the command-line
 * application. AssignParameterValue runs later, after parsing, and moves the parsed value into the
 * command context.
 */
using Microsoft.Extensions.Logging;
using McMaster.Extensions.CommandLineUtils;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public abstract class ConsoleApplicationCommandParameter : ConsoleApplicationCommandParameterCore
    {
        public ConsoleApplicationCommandParameter(ILogger logger, CommandParameter source) : base(source)
        {
            this.Logger = logger;
        }

        ILogger Logger;

        public static ConsoleApplicationCommandParameter Create(ILogger logger, CommandParameter parameter)
        {
            if (parameter.IsOption)
            {
                return new ConsoleApplicationCommandOption(logger, parameter);
            }

            return new ConsoleApplicationCommandArgument(logger, parameter);
        }

        public abstract void Configure(CommandLineApplication app);
        public abstract string GetValue();

        public void AssignParameterValue(ICommandContext context)
        {
            string value = GetValue();
            // If Source decides a value must be requested (for example, none was given), the value
            // is obtained from RequestParameterValue. Otherwise a value typed on the command line
            // may trigger the parameter's security warning, such as the certificate password
            // warning.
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
