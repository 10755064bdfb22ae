/*
 * Defines the AppURL parameter and its -a|--appurl option. Its default is the value already in the
 * context, seeded from stored settings. A new value must pass URL validation before it replaces
 * that entry.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.Parameters
{
    public sealed class AppUrlCommandParameter : CommandParameter
    {
        /// <summary>
        /// This name is the context key read and written by the settings context, this parameter
        /// and ConfigCommand.
        /// </summary>
        public static readonly string Name = "AppURL";
        
        public AppUrlCommandParameter()
            : base(Name, "EstimatorFLEX Web Application URL", description: "The EstimatorFLEX Web Application URL (Required).", optionTemplate: "-a|--appurl <URL>")                
        {}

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
