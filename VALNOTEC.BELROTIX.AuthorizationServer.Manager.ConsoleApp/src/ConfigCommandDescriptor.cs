/*
 * Declares the Config command: its name, its help description, and the thirteen parameters it
 * accepts, one for each setting that ConfigCommand saves.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public sealed class ConfigCommandDescriptor : CommandDescriptor
    {
        /// <summary>
        /// ConsoleCommand registers this name in lower case ("config"). GetDescriptor compares
        /// names ignoring case, so either spelling finds this descriptor.
        /// </summary>
        public ConfigCommandDescriptor() : base("Config", "Configures BELROTIX Authorization Server.")
        {
            // ConsoleCommand creates, configures and assigns one console parameter for each entry
            // it gets back from descriptor.Parameters.
            AddParameter(new AuthUrlCommandParameter());
            AddParameter(new AppUrlCommandParameter());
            AddParameter(new DatabaseTypeCommandParameter());
            AddParameter(new DatabaseServerNameCommandParameter());
            AddParameter(new DatabaseNameCommandParameter());
            AddParameter(new IsTrustedConnectionCommandParameter());
            AddParameter(new DatabaseUserCommandParameter());
            AddParameter(new DatabaseUserPasswordCommandParameter());
            AddParameter(new CertificateFilePathCommandParameter());
            AddParameter(new CertificateFilePasswordCommandParameter());
            AddParameter(new CertificateStoreNameCommandParameter());
            AddParameter(new CertificateThumbPrintCommandParameter());
            AddParameter(new AccessTokenLifetimeCommandParameter());
        }
    }
}
