/*
 * Defines the option for the certificate store name. Its default is the stored value from the
 * context. Any value, including an empty one, is stored without validation.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class CertificateStoreNameCommandParameter : CommandParameter
    {
        public static readonly string Name = "CertificateStoreName";

        public CertificateStoreNameCommandParameter() : base(Name, "Certificate Store Name", "The Windows store name where the certificate is located.", "-cn|--cstorename <storename>") { }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            context.SetContextData(Name, value);
        }
    }
}
