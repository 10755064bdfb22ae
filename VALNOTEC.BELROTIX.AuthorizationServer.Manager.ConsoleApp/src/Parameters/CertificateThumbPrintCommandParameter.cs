/*
 * Declares the certificate thumbprint option (-ct or --cthumbprint); its value is kept in the
 * command context under Name, and that same entry is read back as the default.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class CertificateThumbPrintCommandParameter : CommandParameter
    {
        public static readonly string Name = "CertificateThumbprint";

        public CertificateThumbPrintCommandParameter() : base(
            name: Name,
            displayName: "Certificate Thumbprint",
            description: "The certificate thumbprint.",
            optionTemplate: "-ct|--cthumbprint <thumbprint>")
        {
        }

        /// <inheritdoc />
        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        /// <inheritdoc />                 
        protected override void AssignParameterCore(
            ICommandContext context,
            string value)
        {               
            // Unlike the database options, nothing is validated here, so any text, empty included,
            // is stored.
            context.SetContextData(Name, value);
        }
    }
}
