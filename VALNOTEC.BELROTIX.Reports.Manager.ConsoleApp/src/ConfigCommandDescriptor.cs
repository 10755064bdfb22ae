/*
 * Declares the Config command and its two URL parameters. Discovery finds it by reflection, and
 * the console exposes it as the "config" subcommand.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.Parameters;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public sealed class ConfigCommandDescriptor : CommandDescriptor
    {
        public ConfigCommandDescriptor()
            : base("Config", "Configures EstimatorFLEX Reports Server.")
        {
            AddParameter(new AppUrlCommandParameter());
            AddParameter(new WebAPIUrlCommandParameter());
        }

        

    }
}
