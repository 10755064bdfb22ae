/*
 * Wraps a library command argument given at construction and exposes its parsed value, which is
 * read live from the wrapped object.
 */
using McMaster.Extensions.CommandLineUtils;
namespace VALNOTEC.BELROTIX.CommandLineUtils
{
    public class CommandArgument
    {
        private McMaster.Extensions.CommandLineUtils.CommandArgument argument;
        public CommandArgument(McMaster.Extensions.CommandLineUtils.CommandArgument argument)
        {
            this.argument = argument;
        }

        public string Value
        {
            // Reads the library value at call time, so read it after Execute has parsed input.
            get { return  argument.Value; }
        }
        
    }
}
