/*
 * Defines the option for the certificate file password. The value is marked as secure, and the
 * parameter supplies the warning text about passing passwords on the command line.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class CertificateFilePasswordCommandParameter : CommandParameter
    {
        public static readonly string Name = "CertificateFilePassword";

        public CertificateFilePasswordCommandParameter() : base(Name, "Certificate File Password", "The certificate pfx file password.", "-cp|--cpassword <password>") { }

        protected override string GetSecurityWarningMessage()
        {
            return "Using a password on the command line interface can be insecure.";
        }

        protected override bool GetIsSecureValue()
        {
            return true;
        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The password rules apply only to a non-empty value. An empty value is stored
                // unchanged.
                ValidationHelpers.EnsureValidPassword(value, Name);
            }

            context.SetContextData(Name, value);
        }
    }
}
