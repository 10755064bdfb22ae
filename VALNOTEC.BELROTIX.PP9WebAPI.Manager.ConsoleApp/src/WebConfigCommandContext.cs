/*
 * Command context for the config tool, holding a WebConfigManager for the current settings. The
 * pre-initialize message names that manager's configuration file. Initialize copies the current
 * server, port and key into context data under the parameter names, so the parameters can offer
 * them as defaults.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public class WebConfigCommandContext : CommandContext
    {
        private readonly WebConfigManager CurrentValues = new WebConfigManager();

        public WebConfigCommandContext(string commandName) : base(commandName)
        {
        }

        public string GetPreInitializeMessage()
        {
            return "Configuration file: " + CurrentValues.ConfigFilePath;
        }

        public override void Initialize()
        {
            SetContextData<string>(ServerNameCommandParameter.Name, CurrentValues.ServerName);
            SetContextData<string>(PortNumberCommandParameter.Name, CurrentValues.ServerPort);
            SetContextData<string>(RegistrationKeyCommandParameter.Name, CurrentValues.RegistrationKey);
        }
    }
}
