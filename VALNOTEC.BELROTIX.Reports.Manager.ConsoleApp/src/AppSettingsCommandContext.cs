/*
 * Seeds a command context with the URLs currently held in application settings so the command and
 * its parameters start from stored values. GetPreInitializeMessage reports which settings file
 * those values come from.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.Reports.Configuration;
using VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.Parameters;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public class AppSettingsCommandContext : CommandContext
    {
        private readonly AppSettingsManager CurrentValues = new AppSettingsManager();

        public AppSettingsCommandContext(string commandName)
            : base(commandName)
        { }

        public string GetPreInitializeMessage()
        {
            return $"Configuration file: {CurrentValues.ConfigFilePath}";
        }

        public override void Initialize()
        {
            // The keys are the parameter names, so each parameter's GetDefaultValueCore reads
            // these stored values back.
            SetContextData(WebAPIUrlCommandParameter.Name, CurrentValues.WebAPIUrl);
            SetContextData(AppUrlCommandParameter.Name, CurrentValues.AppUrl);

        }
    }
}
