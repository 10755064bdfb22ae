/*
 * Wraps a library command option so its description, presence and value can be read through this
 * type, with each call passed to the wrapped option.
 */
using McMaster.Extensions.CommandLineUtils;
namespace VALNOTEC.BELROTIX.CommandLineUtils
{
    public class CommandOption
    {
        private McMaster.Extensions.CommandLineUtils.CommandOption commandOption;
        public CommandOption(McMaster.Extensions.CommandLineUtils.CommandOption commandOption)
        {
            this.commandOption = commandOption;
        }

        public string Description
        {
            get { return commandOption.Description; }
            set { commandOption.Description = value; }
        }

        /// <summary>
        /// Flags created with requiresArgument false carry no value, so their presence is tested
        /// here.
        /// </summary>
        public  bool HasValue()
        {
            return commandOption.HasValue();
        }

        public string Value()
        {
            return commandOption.Value();
        }
    }
}
