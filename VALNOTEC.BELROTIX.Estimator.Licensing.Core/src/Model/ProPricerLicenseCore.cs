using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;
using System.Net;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// ProPricer license core logic.
    /// It will handle the common logic for only for activation online.
    /// </summary>
    internal abstract class ProPricerLicenseCore : License, IProPricerLicense
    {
        private ProPricerProductKey key;
        private LicenseConfiguration config;
        private LicenseError licenseError;

        /// <summary>
        /// Name of the computer identifier
        /// </summary>
        protected static readonly string ComputerNameIdentifierTypeName = "ComputerNameIdentifier";

        /// <summary>
        /// Name of the user identifier
        /// </summary>
        protected static readonly string UserNameIdentifierTypeName = "UserNameIdentifier";

        /// <summary>
        /// License content.
        /// </summary>
        private string content;

        /// <summary>
        /// Current identifier.
        /// </summary>
        protected SystemIdentifier currentIdentifier;

        /// <summary>
        /// Current indentifier algorithm.
        /// </summary>
        protected SystemIdentifierAlgorithm currentAlgorithmIdentifier;

        /// <summary>
        /// Gets the specific identifier algorithm.
        /// </summary>
        /// <returns>Identifier algorithm.</returns>
        protected abstract SystemIdentifierAlgorithm GetIdentifierAlgorithm();

        public ProPricerLicenseCore(LicenseConfiguration config, ProPricerProductKey ppKey, string data, SystemIdentifierAlgorithm algorithm)
            : base(
                config.AuthorKey,
                true, // -> Calculated by Processor
                true,
                0,
                String.Empty,
                new List<SystemIdentifierAlgorithm>() { })
        {
            this.key = ppKey;
            this.content = data;
            this.licenseError = new LicenseError();

            this.config = config;
            base.EncryptionKeyID = config.EncryptionKeyId;

            if (key != null)
            {
                base.ThisProductID = config.GetProductConfiguration(key).Id;
            }

            this.currentAlgorithmIdentifier = algorithm ?? this.GetIdentifierAlgorithm();
            base.AddIdentifierAlgorithm(this.currentAlgorithmIdentifier);
            base.InitializeCurrentIdentifiers();

            this.currentIdentifier = base.CurrentIdentifiers[0];
        }

        /// <summary>
        /// Gets Current active identifier.
        /// </summary>
        public SystemIdentifier CurrentIdentifier
        {
            get { return this.currentIdentifier; }
        }

        /// <summary>
        /// Gets current license data.
        /// </summary>
        public string LicenseContent
        {
            get { return content; }
        }

        /// <summary>
        /// Gets current identifier algorithm.
        /// </summary>
        public SystemIdentifierAlgorithm CurrentAlgorithmIdentifier
        {
            get { return this.currentAlgorithmIdentifier; }
        }

        /// <summary>
        /// Gets ExpirationDate of the license.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return EffectiveEndDate; }
        }

        public override LicenseError LastError
        {
            get
            {
                if (base.LastError.ErrorNumber != 0 || base.LastError.ExtendedErrorNumber != 0)
                    return base.LastError;
                return this.licenseError;
            }
            set { this.licenseError = value; }
        }

        /// <summary>
        /// Gets LastError related to the License processing.
        /// </summary>
        public ActivateLicenseErrorCode LastErrorCode
        {
            get { return (ActivateLicenseErrorCode)this.LastError.ExtendedErrorNumber; }
        }

        /// <summary>
        /// Gets LastError code related PLUS Managed.
        /// </summary>
        public PlusManagedErrorCode LastErrorPManagedCode
        {
            get { return (PlusManagedErrorCode)this.LastError.ErrorNumber; }
        }

        /// <summary>
        /// true if valid | false otherwise.
        /// </summary>
        protected virtual bool ValidateIdentifier()
        {
            if (this.AuthorizedIdentifiers.Count == 0)
                return false;
            return (this.AuthorizedIdentifiers[0] == this.currentIdentifier);
        }

        /// <summary>
        /// Loads the license file into the PLUS Managed component.
        /// </summary>
        /// <returns>true if there is content, otherwise false.</returns>
        public bool LoadFile()
        {
            if (String.IsNullOrWhiteSpace(content)) return false;
            return base.Load(content);
        }

        /// <summary>
        /// Checks to ensure that License is avaliable and valid.
        /// </summary>
        public bool IsValid()
        {
            if (this.ValidateIdentifier()) return true;

            this.licenseError = new LicenseError(
                (int)PlusManagedErrorCode.LicenseInvalidated,
                (int)ActivateLicenseErrorCode.VerificationFailure);

            return false;
        }

        /// <summary>
        /// Clears out License.
        /// </summary>
        public void ClearLicenseContent()
        {
            this.content = null;
        }

        /// <summary>
        /// Proccess the license activation.
        /// </summary>
        /// <param name="licenseId">License identifier.</param>
        /// <param name="password">License password.</param>
        /// <returns>true if successfull | false otherwise</returns>
        public bool ActivateOnline(int licenseId, string password)
        {
            return this.ActivateInstallationLicenseFile(licenseId, password, GetActivationWebService(), ref this.content);
        }

        /// <summary>
        /// Proccess the license deactivation.
        /// </summary>
        /// <returns>true if successfull | false otherwise</returns>
        public bool DeactivateOnline()
        {
            return (this.DeactivateInstallation(GetActivationWebService())
                    || this.LastErrorCode == ActivateLicenseErrorCode.DeactivatedInstallation);
        }

        /// <summary>
        /// Proccess the license refresh.
        /// </summary>
        /// <returns>true if successfull | false otherwise</returns>
        public bool RefreshLicense()
        {
            string data = null;
            if (this.RefreshLicense(GetLicenseFileWebService(), ref data))
            {
                this.content = data;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Gets the ProPricer activation service.
        /// </summary>
        /// <returns>XmlActivationService object.</returns>
        protected static XmlActivationService GetActivationWebService()
        {
            XmlActivationService activationService = new XmlActivationService();
            activationService.Url = LicenseConfiguration.GetInstance().XmlActivationServiceUrl;
            activationService.Proxy = WebRequest.GetSystemWebProxy();
            activationService.Proxy.Credentials = CredentialCache.DefaultCredentials;

            return activationService;
        }

        /// <summary>
        /// Gets the License file service
        /// </summary>
        /// <returns>XmlLicenseFileService object.</returns>
        protected static XmlLicenseFileService GetLicenseFileWebService()
        {
            XmlLicenseFileService licenseFileService = new XmlLicenseFileService();
            licenseFileService.Url = LicenseConfiguration.GetInstance().XmlLicenseFileServiceUrl;
            licenseFileService.Proxy = WebRequest.GetSystemWebProxy();
            licenseFileService.Proxy.Credentials = CredentialCache.DefaultCredentials;

            return licenseFileService;
        }
    }
}
