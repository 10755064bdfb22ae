/*
 * Prompts on the console for a wrapped CommandParameter's value and passes the answer back to that
 * parameter; secure parameters show any default masked and are read key by key without echo.
 */
using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
    public abstract class ConsoleApplicationCommandParameterCore
    {
        public ConsoleApplicationCommandParameterCore(CommandParameter source)
        {
            Source = source;
        }

        public CommandParameter Source { get; private set; }

        /// <summary>
        /// The prompt is DisplayName plus any default in parentheses, e.g. "Port" with default
        /// "8080" writes "Port (8080): "; the raw input is returned, and the default is applied
        /// later when AssignParameter gets an empty value.
        /// </summary>
        public string RequestParameterValue(ICommandContext context)
        {
            string consoleMessagePreceedingValue = Source.DisplayName;

            if (Source.HasDefaultValue(context))
            {
                if (Source.IsSecureValue)
                {
                    //Obscure default.

                    consoleMessagePreceedingValue = consoleMessagePreceedingValue + " (" + WriteSecureValue() + ")";
                }
                else
                {
                    consoleMessagePreceedingValue = consoleMessagePreceedingValue + " (" + Source.GetDefaultValue(context) + ")";
                }

                
            }

            Console.Write(consoleMessagePreceedingValue + ": ");

            if(Source.IsSecureValue)
            {
                return ReadSecureValue();
            }

			// ReadLine returns null once input has ended.
			return Console.ReadLine();
		}

        private string WriteSecureValue()
        {
            return "********";
        }

        private string ReadSecureValue()
        {
            string secureValue = string.Empty;

            while (true)
            {
                // intercept: true keeps typed characters off the screen; Enter ends input and
                // writes a newline so later output starts on a fresh line, and Backspace drops the
                // last character but does nothing on an empty value.
                ConsoleKeyInfo keyInfo = Console.ReadKey(intercept: true);

                if (keyInfo.Key == ConsoleKey.Enter)
                {
                    Console.WriteLine();
                    break;
                }
                else if (keyInfo.Key == ConsoleKey.Backspace)
                {
                    if (secureValue.Length > 0)
                    {
                        secureValue = secureValue.Substring(0, secureValue.Length - 1);
                    }
                }
                else
                {
                    secureValue = secureValue + keyInfo.KeyChar;
                }
            }

            return secureValue;
        }

        /// <summary>
        /// Goes through Source.AssignParameter, so the parameter's pre-assignment hook and default
        /// substitution run before its own assignment.
        /// </summary>
        protected virtual void AssignParameterValueCore(ICommandContext context, string value)
        {
            Source.AssignParameter(context, value);
        }

        #region Object Overrides

        public bool IsSupported(ICommandContext context)
        {
            return Source.IsSupported(context);
        }

        public override string ToString()
        {
            return Source.Name;
        }

        #endregion
    }
}
