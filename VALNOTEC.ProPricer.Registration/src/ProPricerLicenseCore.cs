/*
 * Wraps a SoftwareKey license file for one ProPricer installation. The constructor binds the
 * license to the author key, the encryption key, the product ID and one machine identifier, and
 * the instance methods load, validate, save and delete the file at LicenseFilePath. The online
 * methods call the activation or license-file web services directly. The manual methods process an
 * XML response obtained elsewhere, together with the session code that produced it, and both kinds
 * write the returned license text through SaveLicenseFile. The static challenge-key methods use no
 * license file: they exchange user codes and installation IDs with the activation service and
 * store the results in a ProPricerActivationCode.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

using com.softwarekey.Client;
using com.softwarekey.Client.Compatibility.ProtectionPLUS4;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.WebService;
using VALNOTEC.ProPricer.Registration.Configuration;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration
{
    /// <summary>
    /// Subclasses only choose the identifier algorithm; the file handling and all activation flows
    /// are shared here.
    /// </summary>
    internal abstract class ProPricerLicenseCore : License, IProPricerLicense
    {
        #region Constructor

        /// <summary>
        /// Passes a null algorithm, so the other constructor falls back to the subclass's
        /// GetIdentifierAlgorithm.
        /// </summary>
        public ProPricerLicenseCore(LicenseConfiguration config, ProPricerProductKey ppKey, string licenseFilePath)
            : this(config, ppKey, licenseFilePath, null) { }
        public ProPricerLicenseCore(LicenseConfiguration config, ProPricerProductKey ppKey, string licenseFilePath, SystemIdentifierAlgorithm algorithm)
            : base(config.AuthorKey, true, true, 0, string.Empty, new List<SystemIdentifierAlgorithm>())
        {
            this.key = ppKey;
            this.LicenseFilePath = licenseFilePath;
            this.licenseError = new LicenseError();
            this.config = config;

            this.EncryptionKeyID = config.EncryptionKeyId;

            // A null key is allowed, as in GetProPricerKey, which only needs to parse license
            // contents; in that case ThisProductID is not set here.
            if (this.key != null)
                this.ThisProductID = config.GetProductConfiguration(this.key).Id;

            // The order matters: the algorithm is added before InitializeCurrentIdentifiers runs,
            // and then the identifier at index 0 is kept as the one IsValid compares against, so
            // the algorithm must yield at least one identifier.
            this.currentAlgorithmIdentifier = algorithm ?? this.GetIdentifierAlgorithm();
            this.AddIdentifierAlgorithm(this.currentAlgorithmIdentifier);

            this.InitializeCurrentIdentifiers();
            this.currentIdentifier = this.CurrentIdentifiers[0];

            // Registers two public time servers with the library's time-server checks.
            this.AddTimeServerCheck("time.windows.com");
            this.AddTimeServerCheck("time.nist.gov");
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// This is called from the base constructor body before any subclass constructor body runs,
        /// so an override must not rely on fields that a subclass constructor sets.
        /// </summary>
        protected abstract SystemIdentifierAlgorithm GetIdentifierAlgorithm();

        #endregion

        #region Public Methods

        public bool LoadFile()
        {
            // Clears the locally held error so that LastError does not report a stale error from
            // an earlier call; the library's own error comes from the base LoadFile.
            this.licenseError = new LicenseError();

            return this.LoadFile(this.LicenseFilePath);
        }

        /// <summary>
        /// Passes only when the loaded license's first authorized identifier matches the identifier
        /// captured in the constructor; otherwise it stores the local error pair 9005/5004 and
        /// returns false.
        /// </summary>
        public bool IsValid()
        {
            if (this.ValidateIdentifier())
                return true;

            this.licenseError = new LicenseError(9005, 5004);
            return false;
        }

        /// <summary>
        /// Writes license text from a web service or an XML response to LicenseFilePath, replacing
        /// any existing file, and then runs OnLicenseSaved. Any exception, including one thrown by
        /// the hook, is stored as error 9201 and false is returned, so callers check the result
        /// instead of catching.
        /// </summary>
        protected bool SaveLicenseFile(string licenseContent)
        {
            try
            {
                File.WriteAllText(this.LicenseFilePath, licenseContent);
                this.OnLicenseSaved();
            }
            catch (Exception ex)
            {
                this.LastError = new LicenseError(9201, ex);
                return false;
            }

            return true;
        }

        public void DeleteLicenseFile()
        {
            // A missing file is a no-op, so OnLicenseDeleted runs only after a real deletion; a
            // failing File.Delete throws to the caller.
            if (!File.Exists(this.LicenseFilePath))
                return;

            File.Delete(this.LicenseFilePath);
            this.OnLicenseDeleted();
        }

        /// <summary>
        /// Subclass hooks that run after the file is removed or written; they are empty here.
        /// </summary>
        protected virtual void OnLicenseDeleted() { }
        protected virtual void OnLicenseSaved() { }

        #endregion

        #region ILicenseOnline Methods

        /// <summary>
        /// Activates with the given license ID and password, then saves the returned license; if
        /// either step returns false, the reason is left in LastError.
        /// </summary>
        public bool ActivateOnline(int licenseId, string password)
        {
            string licenseContent = null;
            if (!this.ActivateInstallationLicenseFile(licenseId, password, GetActivationWebService(), ref licenseContent))
                return false;

            return this.SaveLicenseFile(licenseContent);
        }

        public bool DeactivateOnline()
        {
            // An installation that is already deactivated counts as success, so the local file is
            // still removed; any other failure returns false and keeps the file.
            if (!this.DeactivateInstallation(GetActivationWebService()) && this.LastErrorCode != ActivateLicenseErrorCode.DeactivatedInstallation)
                return false;

            // License has been deactivated. Delete license file.
            this.DeleteLicenseFile();

            return true;
        }

        public bool RefreshLicense()
        {
            string licenseContent = null;
            if (!this.RefreshLicense(GetLicenseFileWebService(), ref licenseContent))
            {
                // When the server reports the installation as deactivated, the local file is
                // deleted, but false is still returned so the caller sees the error.
                if (this.LastErrorCode == ActivateLicenseErrorCode.DeactivatedInstallation)
                    this.DeleteLicenseFile();
                return false;
            }

            return this.SaveLicenseFile(licenseContent);
        }

        #endregion

        #region ILicenseManually Methods

        /// <summary>
        /// The manual methods report failure by throwing ProPricerActivationException with the
        /// error text instead of returning false, so they either throw or return true.
        /// </summary>
        public bool ActivateManually(XmlElement response, string sessionCode)
        {
            // The session code that produced the response is set before the response is processed.
            // ResetSessionCode runs only on the success path, so after an exception the code stays
            // set.
            this.CurrentSessionCode = sessionCode;

            string licenseContent = null;
            if (!this.ProcessActivateInstallationLicenseFileResponse(response, ref licenseContent))
                throw new ProPricerActivationException(this.LastError.ErrorString);

            if (!this.SaveLicenseFile(licenseContent))
                throw new ProPricerActivationException(this.LastError.ErrorString);
            
            this.ResetSessionCode();
            return true;
        }

        public bool DeactivateManually(XmlElement response, string sessionCode)
        {
            this.CurrentSessionCode = sessionCode;

            // As in DeactivateOnline, DeactivatedInstallation is treated as success and the file
            // is deleted.
            if (!this.ProcessDeactivateInstallationResponse(response) && this.LastErrorCode != ActivateLicenseErrorCode.DeactivatedInstallation)
                throw new ProPricerActivationException(this.LastError.ErrorString);

            // License has been deactivated. Delete license file.
            this.DeleteLicenseFile();

            this.ResetSessionCode();
            return true;
        }

        public bool RefreshLicenseManually(XmlElement response, string sessionCode)
        {
            // Follows the same flow as RefreshLicense, except that failures throw; a
            // DeactivatedInstallation error still deletes the file before the throw.
            string licenseContent = null;

            this.CurrentSessionCode = sessionCode;
            if (!this.ProcessLicenseRefreshResponse(response, ref licenseContent))
            {
                if (this.LastErrorCode == ActivateLicenseErrorCode.DeactivatedInstallation)
                    this.DeleteLicenseFile();

                throw new ProPricerActivationException(this.LastError.ErrorString);
            }

            if (!this.SaveLicenseFile(licenseContent))
                throw new ProPricerActivationException(this.LastError.ErrorString);

            this.ResetSessionCode();
            return true;
        }
        #endregion

        #region ILicenseWithChallengeKey Methods

        /// <summary>
        /// No license file is read or written; the result goes into the ProPricerActivationCode
        /// passed in. The key's license ID must match the one in the response, or a plain Exception
        /// is thrown before any web call.
        /// </summary>
        public static void ActivateWithChallangeCode(ProPricerProductKey key, ProPricerActivationCode response, LicenseConfiguration config)
        {
            if (!response.ValidateLicenseId(key))
                throw new Exception(RegistrationStrings.ChallengeKey_InvalidLicense);

            // Get Parameters
            ProductConfiguration productConfig = config.GetProductConfiguration(key);
            OptionConfiguration optionConfig = config.GetOptionConfiguration(key);

            // Create Web Service Call
            var webService = GetActivationWebService();
            // The installation is named by the key string and identified by a
            // ComputerNameIdentifier built from it, which is what lets GetProPricerKey rebuild the
            // key from InstallationName later. The product and option IDs come from configuration
            // for this key.
            ActivateInstallationLicenseFile activateCall = new ActivateInstallationLicenseFile(webService, config.AuthorKey)
            {
                ActivationData = new ComputerNameIdentifier(key.ToString()).ToXml(),
                LicenseID = key.Information.LicenseId,
                Password = key.Information.Password,
                UserCode1 = response.UserCode1,
                UserCode2 = response.UserCode2,
                InstallationName = key.ToString(),
                ProductID = productConfig.Id,
                ProdOptionID = optionConfig.Id,
            };

            // Call Web Service
            if (activateCall.CallWebService())
            {
                // The activation code is updated with the returned registration key and
                // installation ID before validation, so it has already changed if the trigger
                // check below throws.
                response.SetActivationCode(key, activateCall.RegistrationKey1, response.LicenseCount, activateCall.InstallationID);

                // Validate result
                int optionCode;
                int chk;
                // ValidateTriggerCode must succeed, and the option code it outputs must equal the
                // option's configured TriggerCode; if either fails, an exception is thrown with
                // the service's last error as its inner exception.
                if (PLUS4Methods.ValidateTriggerCode(activateCall.RegistrationKey1, activateCall.RegistrationKey2, response.UserCode1, response.UserCode2,
                                                     optionConfig.TriggerCodeSeed, optionConfig.RegKey2Seed, out optionCode, out chk)
                    && optionCode == optionConfig.TriggerCode)
                {
                    return;
                }
                else
                    throw new Exception(RegistrationStrings.ChallengeKey_ValidationFailed, new Exception(LicenseError.GetWebServiceErrorMessage(activateCall.LastError)));
            }
            else
                throw new Exception(!string.IsNullOrEmpty(activateCall.ErrorMessage) ? activateCall.ErrorMessage : RegistrationStrings.ChallengeKey_WebServiceCallFailed,
                    new Exception(LicenseError.GetWebServiceErrorMessage(activateCall.LastError)));
        }

        /// <summary>
        /// Deactivates on the server by installation ID only; nothing local changes, and on failure
        /// it throws with the service's message or a generic one.
        /// </summary>
        public static void DeactivateWithChallengeKey(ProPricerActivationCode response, LicenseConfiguration config)
        {
            // Create Web Service Call
            var deactivateCall = new DeactivateInstallation(GetActivationWebService(), config.AuthorKey)
            {
                InstallationID = response.InstallationID,
            };

            // Call Web Service
            if (deactivateCall.CallWebService())
                return;
            else
                throw new Exception(!string.IsNullOrEmpty(deactivateCall.ErrorMessage) ? deactivateCall.ErrorMessage : RegistrationStrings.ChallengeKey_WebServiceCallFailed,
                    new Exception(LicenseError.GetWebServiceErrorMessage(deactivateCall.LastError)));
        }

        /// <summary>
        /// After a successful installation status check, the validation code is regenerated with
        /// the unchanged license count.
        /// </summary>
        public static void RefreshWithChallangeKey(ProPricerProductKey key, ProPricerActivationCode response, LicenseConfiguration config)
        {
            // Create Web Service Call
            var refreshCall = new CheckInstallationStatus(GetActivationWebService(), config.AuthorKey)
            {
                InstallationID = response.InstallationID,
            };

            // Call Web Service
            if (refreshCall.CallWebService())
            {
                response.SetValidationCode(key, response.LicenseCount);
                return;
            }
            else
                throw new Exception(!string.IsNullOrEmpty(refreshCall.ErrorMessage) ? refreshCall.ErrorMessage : RegistrationStrings.ChallengeKey_WebServiceCallFailed,
                    new Exception(LicenseError.GetWebServiceErrorMessage(refreshCall.LastError)));
        }

        /// <summary>
        /// Rebuilds a product key from an installation ID by downloading its license file and
        /// parsing it into a temporary ProPricerLicense that has no key or file path, so nothing is
        /// written locally.
        /// </summary>
        public static ProPricerProductKey GetProPricerKey(string installationID)
        {
            LicenseConfiguration config = LicenseConfiguration.GetInstance();

            // Create Web Service Call
            var getCall = new GetLicenseFile(GetLicenseFileWebService(), config.AuthorKey)
            {
                InstallationID = installationID,
            };

            if (getCall.CallWebService())
            {
                ProPricerLicense license = new ProPricerLicense(config, null, null);
                license.Load(getCall.LicenseFileContents);

                // This works because challenge-key activation stores key.ToString() as
                // InstallationName.
                return ProPricerProductKey.GenerateFromKey(license.InstallationName);
            }
            else
                throw new Exception(!string.IsNullOrEmpty(getCall.ErrorMessage) ? getCall.ErrorMessage : RegistrationStrings.ChallengeKey_WebServiceCallFailed,
                    new Exception(LicenseError.GetWebServiceErrorMessage(getCall.LastError)));
        }

        /// <summary>
        /// Points a new service client at the configured URL and the system proxy, and
        /// authenticates to the proxy with the current user's default credentials.
        /// </summary>
        protected static XmlActivationService GetActivationWebService()
        {
            using (XmlActivationService webservice = new XmlActivationService())
            {
                webservice.Url = LicenseConfiguration.GetInstance().XmlActivationServiceUrl;
                webservice.Proxy = System.Net.WebRequest.GetSystemWebProxy();
                webservice.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                return webservice;
            }
        }

        /// <summary>
        /// Same setup as GetActivationWebService, but for the license-file service URL.
        /// </summary>
        protected static XmlLicenseFileService GetLicenseFileWebService()
        {
            using (XmlLicenseFileService webservice = new XmlLicenseFileService())
            {
                webservice.Url = LicenseConfiguration.GetInstance().XmlLicenseFileServiceUrl;
                webservice.Proxy = System.Net.WebRequest.GetSystemWebProxy();
                webservice.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                return webservice;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only the first authorized identifier is compared; an empty list fails, and identifiers
        /// at later positions are never checked.
        /// </summary>
        protected virtual bool ValidateIdentifier()
        {
            if (base.AuthorizedIdentifiers.Count == 0)
                return false;

            return base.AuthorizedIdentifiers[0] == this.currentIdentifier;
        }

        #endregion

        #region Variables

        private ProPricerProductKey key;
        private LicenseConfiguration config;
        private LicenseError licenseError;
        protected SystemIdentifier currentIdentifier;
        protected SystemIdentifierAlgorithm currentAlgorithmIdentifier;

        protected static readonly string ComputerNameIdentifierTypeName = "ComputerNameIdentifier";
        protected static readonly string UserNameIdentifierTypeName = "UserNameIdentifier";

        #endregion

        #region Properties
        public string LicenseFilePath
        {
            get;
            protected set;
        }

        public SystemIdentifier CurrentIdentifier
        {
            get { return this.currentIdentifier; }
        }

        public SystemIdentifierAlgorithm CurrentAlgorithmIdentifier
        {
            get { return this.currentAlgorithmIdentifier; }
        }

        /// <summary>
        /// The library's error wins whenever either of its numbers is non-zero, so a locally set
        /// error, such as the one from IsValid or SaveLicenseFile, shows only while the library
        /// error is clear; the setter writes only the local error.
        /// </summary>
        public override LicenseError LastError
        {
            get { return base.LastError.ErrorNumber != 0 || base.LastError.ExtendedErrorNumber != 0 ? base.LastError : this.licenseError; }
            set { this.licenseError = value; }
        }
        /// <summary>
        /// The extended number cast to ActivateLicenseErrorCode; the deactivate and refresh paths
        /// compare it against DeactivatedInstallation.
        /// </summary>
        public ActivateLicenseErrorCode LastErrorCode
        {
            get { return (ActivateLicenseErrorCode)this.LastError.ExtendedErrorNumber; }
        }

        public PlusManagedErrorCode LastErrorPManagedCode
        {
            get { return (PlusManagedErrorCode)this.LastError.ErrorNumber; }
        }

        #endregion
    }
}
