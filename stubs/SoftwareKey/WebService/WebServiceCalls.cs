// Stands in for the licence-server calls of the SoftwareKey licence client (com.softwarekey.Client.WebService):
// each call is refused, as when the server cannot be reached.
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;

namespace com.softwarekey.Client.WebService
{
    public abstract class WebServiceCall
    {
        protected WebServiceCall(string url, AuthorEncryptionKey key)
        {
            LastError = new LicenseError();
        }

        public LicenseError LastError { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>Needs the licence server: refused.</summary>
        public bool CallWebService()
        {
            LastError = new LicenseError(LicenseError.ERROR_WEBSERVICE_CALL_FAILED, 0);
            ErrorMessage = LastError.ErrorString;
            return false;
        }
    }

    public class ActivateInstallationLicenseFile : WebServiceCall
    {
        public ActivateInstallationLicenseFile(XmlActivationService.XmlActivationService service, AuthorEncryptionKey key)
            : base(service?.Url, key)
        {
        }

        public string ActivationData { get; set; }
        public int LicenseID { get; set; }
        public string Password { get; set; }
        public int UserCode1 { get; set; }
        public int UserCode2 { get; set; }
        public string InstallationName { get; set; }
        public int ProductID { get; set; }
        public int ProdOptionID { get; set; }
        public string InstallationID { get; private set; }
        public int RegistrationKey1 { get; private set; }
        public int RegistrationKey2 { get; private set; }
    }

    public class DeactivateInstallation : WebServiceCall
    {
        public DeactivateInstallation(XmlActivationService.XmlActivationService service, AuthorEncryptionKey key)
            : base(service?.Url, key)
        {
        }

        public string InstallationID { get; set; }
    }

    public class CheckInstallationStatus : WebServiceCall
    {
        public CheckInstallationStatus(XmlActivationService.XmlActivationService service, AuthorEncryptionKey key)
            : base(service?.Url, key)
        {
        }

        public string InstallationID { get; set; }
    }

    public class GetLicenseFile : WebServiceCall
    {
        public GetLicenseFile(XmlLicenseFileService.XmlLicenseFileService service, AuthorEncryptionKey key)
            : base(service?.Url, key)
        {
        }

        public string InstallationID { get; set; }
        public string LicenseFileContents { get; private set; }
    }
}
