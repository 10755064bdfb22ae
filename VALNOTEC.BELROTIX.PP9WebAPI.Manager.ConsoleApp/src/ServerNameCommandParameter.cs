/*
 * Describes the server hostname option. Its default is the hostname already in the context, and
 * any value that passes ValidationHelpers.EnsureHasValue is stored under "Server" with no further
 * format check.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class ServerNameCommandParameter : CommandParameter
    {
        public ServerNameCommandParameter()
            : base(Name, "Server", "BELROTIX 9 Server hostname.", "-s|--server <servername>")
        {
        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            ValidationHelpers.EnsureHasValue(value, Name);
            context.SetContextData<string>(Name, value);
        }

        public static readonly string Name = "Server";
    }
}
