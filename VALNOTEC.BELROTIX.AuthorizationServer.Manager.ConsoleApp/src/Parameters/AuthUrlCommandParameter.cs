/*
 * Defines the option for the authorization server's public URL. Its default is the stored value
 * from the context. The URL is optional: it is checked only when it is non-empty.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class AuthUrlCommandParameter : CommandParameter
    {
        public static readonly string Name = "AuthUrl";

        public AuthUrlCommandParameter() : base(Name, "BELROTIX Authorization Server URL", "The BELROTIX Authorization Server public URL. Required when using a reverse proxy (e.g. IIS).", "-au|--authurl <url>") { }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                ValidationHelpers.EnsureValidUrl(value, Name);
            }

            // An empty value is still stored, so it replaces whatever value the context held
            // before.
            context.SetContextData(Name, value);
        }
    }
}
