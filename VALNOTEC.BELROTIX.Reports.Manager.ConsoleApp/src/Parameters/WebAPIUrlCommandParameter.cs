/*
 * Defines the WebAPIURL parameter and its -api|--apiurl option. Its default is the stored value
 * already in the context. A new value is validated as a URL before it is written back under the
 * same key.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.Parameters
{
    public sealed class WebAPIUrlCommandParameter : CommandParameter
    {
        /// <summary>
        /// This name is the context key shared by the settings context, this parameter and
        /// ConfigCommand.
        /// </summary>
        public static readonly string Name = "WebAPIURL";

        public WebAPIUrlCommandParameter()
            : base(Name, "EstimatorFLEX Web API URL", description: "The EstimatorFLEX Web API URL (Required).", optionTemplate: "-api|--apiurl <URL>")
        {        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            ValidationHelpers.EnsureValidUrl(value, Name);
            context.SetContextData<string>(Name, value);
        }
    }
}
