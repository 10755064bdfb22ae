/*
 * Describes the port option, which defaults to "8092", and stores the parsed port in the context
 * as an int under "Port".
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class PortNumberCommandParameter : CommandParameter
    {
        public PortNumberCommandParameter()
            : base(Name, "Port", "BELROTIX 9 Server port.", "-p|--port <portnumber>")
        {
        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return "8092";
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            ValidationHelpers.EnsureHasValue(value, Name);
            int portNum = 0;
            // For example, "443" is stored as 443, while "0", "65536" or "abc" fail the 1 to 65535
            // check and throw.
            if (!int.TryParse(value, out portNum) || portNum < 1 || portNum > 65535)
                throw new ArgumentException("Invalid port number.");
            context.SetContextData<int>(Name, portNum);
        }

        public static readonly string Name = "Port";
    }
}
