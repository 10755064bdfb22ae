/*
 * Declares the "Config" command and its three parameters (server, port and registration key) in
 * the order they are registered and later assigned.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class ConfigCommandDescriptor : CommandDescriptor
    {
        public ConfigCommandDescriptor()
            : base("Config", "Configurates BELROTIX 9 Web API.")
        {
            base.AddParameter(new ServerNameCommandParameter());
            base.AddParameter(new PortNumberCommandParameter());
            base.AddParameter(new RegistrationKeyCommandParameter());
        }
    }
}
