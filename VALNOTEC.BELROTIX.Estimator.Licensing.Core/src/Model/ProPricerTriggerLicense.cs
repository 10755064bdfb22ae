using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using com.softwarekey.Client.Licensing;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// ProPricer Trigger license, used to represent trigger licenses.
    /// </summary>
    internal class ProPricerTriggerLicense : WritableLicense, IProPricerLicense
    {
        private readonly ProPricerProductKey key;
        private readonly LicenseConfiguration config;
        private LicenseError licenseError;

        /// <summary>
        /// Current identifier.
        /// </summary>
        protected SystemIdentifier currentIdentifier;

        /// <summary>
        /// Current indentifier algorithm.
        /// </summary>
        protected SystemIdentifierAlgorithm currentAlgorithmIdentifier;

        /// <summary>
        /// License content.
        /// </summary>
        private string content;

        public ProPricerTriggerLicense(
            ProPricerActivationCode activationCode,
            LicenseConfiguration config,
            ProPricerLicenseCore license,
            ProPricerProductKey key)
            : base(
                config.AuthorKey,
                true, // -> Calculated by Processor
                true,
                0,
                String.Empty,
                new List<SystemIdentifierAlgorithm>() { })
        {
            // The purpose of this constructor is to expose a WritableLicense constructor that can write trigger license
            // All data comes from trigger License overload.

            this.key = key;
            this.content = license.LicenseContent;
            this.licenseError = new LicenseError();

            this.config = config;
            base.EncryptionKeyID = config.EncryptionKeyId;

            if (key != null)
            {
                base.ThisProductID = config.GetOptionConfiguration(key).Id;
            }

            this.currentAlgorithmIdentifier = license.CurrentAlgorithmIdentifier;
            base.AddIdentifierAlgorithm(this.currentAlgorithmIdentifier);
            base.InitializeCurrentIdentifiers();

            this.currentIdentifier = base.CurrentIdentifiers[0];
            base.InstallationName = key.ToString();
            this.InstallationID = activationCode?.InstallationID;
            this.LicenseID = key.Info.LicenseId;
            this.LicenseCounter = activationCode != null ? activationCode.LicenseCount : license.LicenseCounter;
        }

        /// <summary>
        /// Saves current License file content.
        /// </summary>
        public void SaveLicenseFile()
        {
            string licenseContent = String.Empty;

            this.SignatureDate = DateTime.UtcNow;
            this.GetWritableLicenseFile(ref licenseContent);

            content = licenseContent;
        }

        /// <summary>
        /// Loads the license content.
        /// </summary>
        public bool LoadFile()
        {
            if (String.IsNullOrWhiteSpace(this.LicenseContent)) return false;
            return base.Load(this.LicenseContent);
        }

        /// <summary>
        /// Validates the license to ensure that its valid.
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
        /// Validates current identifier.
        /// </summary>
        private bool ValidateIdentifier()
        {
            if (this.AuthorizedIdentifiers.Count == 0) return false;

            return (this.AuthorizedIdentifiers[0] == this.currentIdentifier);
        }

        /// <summary>
        /// Clean the content loaded
        /// </summary>
        public void DeleteLicenseContent()
        {
            this.content = null;
            this.currentAlgorithmIdentifier = null;
        }

        /// <summary>
        /// Gets License content.
        /// </summary>
        public string LicenseContent
        {
            get { return content; }
        }

        /// <summary>
        /// Gets License expiration date.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return this.EffectiveEndDate; }
        }

        /// <summary>
        /// Gets Current identifier.
        /// </summary>
        public SystemIdentifier CurrentIdentifier
        {
            get { return this.currentIdentifier; }
        }

        /// <summary>
        /// Gets Current identifier algorithm.
        /// </summary>
        public SystemIdentifierAlgorithm CurrentAlgorithmIdentifier
        {
            get { return this.currentAlgorithmIdentifier; }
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
        /// Gets LastError Code related to License.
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
    }
}
