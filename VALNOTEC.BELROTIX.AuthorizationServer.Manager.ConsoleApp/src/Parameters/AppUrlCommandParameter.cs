/*
 * Defines the option for the web application URL. Its default is the stored value from the
 * context. Any value assigned must be a valid URL.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class AppUrlCommandParameter : CommandParameter
    {
        public static readonly string Name = "AppUrl";

        public AppUrlCommandParameter() : base(Name, "EstimatorFLEX Web Application URL", "The EstimatorFLEX Web Application URL (Required).", "-a|--appurl <URL>") { }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            // Unlike AuthUrl, this check runs even when the value is empty.
            ValidationHelpers.EnsureValidUrl(value, Name);
            context.SetContextData(Name, value);
        }
    }
}
