/*
 * Defines the option for the path of the certificate's pfx file. Its default is the stored value
 * from the context.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class CertificateFilePathCommandParameter : CommandParameter
    {
        public static readonly string Name = "CertificateFilePath";

        public CertificateFilePathCommandParameter() : base(Name, "Certificate File Path", "The path of the certificate pfx file to sign the tokens.", "-cf|--cfile <filepath>") { }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The file name is checked only when a value is given. An empty value is stored as
                // is.
                ValidationHelpers.EnsureValidFileName(value, Name);
            }

            context.SetContextData(Name, value);
        }
    }
}
