// Stands in for com.softwarekey.Client.Licensing.License of the SoftwareKey licence client: the local parts
// (identifiers, session codes, loading a sealed licence file, manual request text) do their work; every call
// to the licence server is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using com.softwarekey.Client.Utils;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;

namespace com.softwarekey.Client.Licensing
{
    public class License
    {
        private readonly AuthorEncryptionKey authorKey;
        private readonly bool verifySignature;
        private readonly List<SystemIdentifierAlgorithm> identifierAlgorithms;
        private LicenseError error = new LicenseError();

        public License(AuthorEncryptionKey key, bool verifySignature, bool encrypted, int thisProductID, string thisProductVersion,
            List<SystemIdentifierAlgorithm> identifierAlgorithms)
        {
            this.authorKey = key;
            this.verifySignature = verifySignature;
            this.ThisProductID = thisProductID;
            this.identifierAlgorithms = new List<SystemIdentifierAlgorithm>(identifierAlgorithms ?? new List<SystemIdentifierAlgorithm>());
            this.CurrentIdentifiers = new List<SystemIdentifier>();
            this.AuthorizedIdentifiers = new List<SystemIdentifier>();
            ResetSessionCode();
        }

        public string EncryptionKeyID { get; set; }

        public int ThisProductID { get; set; }

        public List<SystemIdentifier> CurrentIdentifiers { get; private set; }

        public List<SystemIdentifier> AuthorizedIdentifiers { get; private set; }

        public string InstallationName { get; set; }

        public string InstallationID { get; protected set; }

        public int LicenseID { get; protected set; }

        public int LicenseCounter { get; protected set; }

        public DateTime SignatureDate { get; protected set; }

        public DateTime EffectiveEndDate { get; protected set; }

        public string CurrentSessionCode { get; set; }

        public virtual LicenseError LastError
        {
            get { return error; }
            set { error = value ?? new LicenseError(); }
        }

        public void AddIdentifierAlgorithm(SystemIdentifierAlgorithm algorithm)
        {
            identifierAlgorithms.Add(algorithm);
        }

        public void InitializeCurrentIdentifiers()
        {
            CurrentIdentifiers.Clear();
            foreach (var algorithm in identifierAlgorithms)
            {
                CurrentIdentifiers.AddRange(algorithm.GetIdentifiers());
            }
        }

        /// <summary>This client contacts no time server: the system clock is taken as it is.</summary>
        public void AddTimeServerCheck(string server)
        {
        }

        public void ResetSessionCode()
        {
            CurrentSessionCode = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        /// <summary>
        /// Reads a licence file (the sealed XML that <see cref="WritableLicense.GetWritableLicenseFile"/> writes).
        /// A file that is not well formed, or whose seal does not match the author key, is refused.
        /// </summary>
        public bool Load(string licenseContent)
        {
            XmlElement license;
            try
            {
                var document = new XmlDocument();
                document.LoadXml(licenseContent);
                license = document.SelectSingleNode("/LicenseFile/License") as XmlElement;
                if (license == null)
                {
                    return Fail(LicenseError.ERROR_COULD_NOT_LOAD_LICENSE, LicenseError.SERVER_INVALID_XML_DOCUMENT);
                }

                var signature = document.SelectSingleNode("/LicenseFile/Signature");
                if (verifySignature && (signature == null || authorKey == null || signature.InnerText != authorKey.Seal(license.OuterXml)))
                {
                    return Fail(LicenseError.ERROR_COULD_NOT_LOAD_LICENSE, LicenseError.SERVER_VERIFICATION_FAILURE);
                }

                LicenseID = int.Parse(Read(license, "LicenseID"), CultureInfo.InvariantCulture);
                LicenseCounter = int.Parse(Read(license, "LicenseCounter"), CultureInfo.InvariantCulture);
                InstallationID = Read(license, "InstallationID");
                InstallationName = Read(license, "InstallationName");
                SignatureDate = DateTime.Parse(Read(license, "SignatureDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                EffectiveEndDate = DateTime.Parse(Read(license, "EffectiveEndDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                AuthorizedIdentifiers.Clear();
                foreach (XmlElement identifier in license.SelectNodes("SystemIdentifiers/SystemIdentifier"))
                {
                    AuthorizedIdentifiers.Add(new SystemIdentifier(identifier.GetAttribute("name"), null,
                        identifier.GetAttribute("hash"), identifier.GetAttribute("type")));
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is OverflowException || ex is ArgumentNullException)
            {
                return Fail(LicenseError.ERROR_COULD_NOT_LOAD_LICENSE, LicenseError.SERVER_INVALID_XML_DOCUMENT);
            }

            error = new LicenseError();
            return true;
        }

        public bool LoadFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return Fail(LicenseError.ERROR_COULD_NOT_LOAD_LICENSE, 0);
            }

            return Load(File.ReadAllText(path));
        }

        /// <summary>Needs the licence server: refused.</summary>
        public bool ActivateInstallationLicenseFile(int licenseID, string password, XmlActivationService service, ref string licenseContent)
        {
            return Fail(LicenseError.ERROR_WEBSERVICE_CALL_FAILED, 0);
        }

        /// <summary>Needs the licence server: refused.</summary>
        public bool DeactivateInstallation(XmlActivationService service)
        {
            return Fail(LicenseError.ERROR_WEBSERVICE_CALL_FAILED, 0);
        }

        /// <summary>Needs the licence server: refused.</summary>
        public bool RefreshLicense(XmlLicenseFileService service, ref string licenseContent)
        {
            return Fail(LicenseError.ERROR_WEBSERVICE_CALL_FAILED, 0);
        }

        /// <summary>The request text a user takes to the licence server's manual activation page.</summary>
        public string GetActivationInstallationLicenseFileRequest(int licenseID, string password)
        {
            return Request("ActivateInstallationLicenseFile",
                Element("LicenseID", licenseID.ToString(CultureInfo.InvariantCulture)) +
                Element("Password", password) +
                Element("InstallationName", InstallationName) +
                Element("ProductID", ThisProductID.ToString(CultureInfo.InvariantCulture)) +
                "<SystemIdentifiers>" + string.Concat(CurrentIdentifiers.ConvertAll(i => i.ToXml())) + "</SystemIdentifiers>");
        }

        public string GetDeactivateInstallationRequest()
        {
            return Request("DeactivateInstallation", Element("InstallationID", InstallationID));
        }

        public string GetLicenseRefreshRequest()
        {
            return Request("GetLicenseFile", Element("InstallationID", InstallationID));
        }

        /// <summary>A response of the licence server: this client holds no server key to verify it, so it is refused.</summary>
        public bool ProcessActivateInstallationLicenseFileResponse(XmlElement response, ref string licenseContent)
        {
            return Fail(LicenseError.ERROR_INVALID_SERVER_RESPONSE, LicenseError.SERVER_VERIFICATION_FAILURE);
        }

        public bool ProcessDeactivateInstallationResponse(XmlElement response)
        {
            return Fail(LicenseError.ERROR_INVALID_SERVER_RESPONSE, LicenseError.SERVER_VERIFICATION_FAILURE);
        }

        public bool ProcessLicenseRefreshResponse(XmlElement response, ref string licenseContent)
        {
            return Fail(LicenseError.ERROR_INVALID_SERVER_RESPONSE, LicenseError.SERVER_VERIFICATION_FAILURE);
        }

        internal string WriteSealed(IEnumerable<SystemIdentifier> authorized)
        {
            var license = "<License>" +
                Element("LicenseID", LicenseID.ToString(CultureInfo.InvariantCulture)) +
                Element("ProductID", ThisProductID.ToString(CultureInfo.InvariantCulture)) +
                Element("LicenseCounter", LicenseCounter.ToString(CultureInfo.InvariantCulture)) +
                Element("InstallationID", InstallationID) +
                Element("InstallationName", InstallationName) +
                Element("SignatureDate", SignatureDate.ToString("o", CultureInfo.InvariantCulture)) +
                Element("EffectiveEndDate", EffectiveEndDate.ToString("o", CultureInfo.InvariantCulture)) +
                "<SystemIdentifiers>" + string.Concat(new List<SystemIdentifier>(authorized).ConvertAll(i => i.ToXml())) + "</SystemIdentifiers>" +
                "</License>";

            // The seal is taken over the element as the XML reader gives it back, so Load compares like with like.
            var document = new XmlDocument();
            document.LoadXml(license);
            return "<LicenseFile>" + document.DocumentElement.OuterXml + Element("Signature", authorKey.Seal(document.DocumentElement.OuterXml)) + "</LicenseFile>";
        }

        protected bool Fail(int errorNumber, int extendedErrorNumber)
        {
            error = new LicenseError(errorNumber, extendedErrorNumber);
            return false;
        }

        private string Request(string name, string body)
        {
            return "<" + name + ">" + Element("SessionCode", CurrentSessionCode) + Element("EncryptionKeyID", EncryptionKeyID) + body + "</" + name + ">";
        }

        private static string Element(string name, string value)
        {
            return "<" + name + ">" + System.Security.SecurityElement.Escape(value ?? string.Empty) + "</" + name + ">";
        }

        private static string Read(XmlElement parent, string name)
        {
            var node = parent.SelectSingleNode(name);
            if (node == null)
            {
                throw new FormatException(name);
            }

            return node.InnerText;
        }
    }
}
