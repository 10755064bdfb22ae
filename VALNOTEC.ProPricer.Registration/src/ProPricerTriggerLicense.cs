/*
 * Builds a writable license from an existing ProPricerLicenseCore so that a new license file can
 * be signed and written at the same path with the same identifier algorithm. The constructor
 * copies installation data from the key and, when one is given, from a ProPricerActivationCode.
 * SaveLicenseFile signs and writes the file and LoadFile reads it back. IsValid and LastError
 * behave as they do in the core license.
 */
using System;
using System.Collections.Generic;
using com.softwarekey.Client.Licensing;
using System.IO;
using VALNOTEC.ProPricer.Registration.Configuration;

namespace VALNOTEC.ProPricer.Registration
{
    internal class ProPricerTriggerLicense : WritableLicense, IProPricerLicense
    {
        private readonly ProPricerProductKey key;
        private readonly LicenseConfiguration config;
        private LicenseError licenseError;
        protected SystemIdentifier currentIdentifier;
        protected SystemIdentifierAlgorithm currentAlgorithmIdentifier;

        /// <summary>
        /// activationCode may be null: InstallationID then becomes null and the license count is
        /// copied from the existing license. key.ToString() is called unconditionally, so a null
        /// key throws.
        /// </summary>
        public ProPricerTriggerLicense(ProPricerActivationCode activationCode, LicenseConfiguration config, ProPricerLicenseCore license, ProPricerProductKey key)
            : base(config.AuthorKey, true, true, 0, string.Empty, new List<SystemIdentifierAlgorithm>())
        {
            this.key = key;
            this.LicenseFilePath = license.LicenseFilePath;
            this.licenseError = new LicenseError();
            this.config = config;

            this.EncryptionKeyID = config.EncryptionKeyId;

            // ThisProductID comes from the option configuration, whereas the core license uses the
            // product configuration.
            if (key != null)
                this.ThisProductID = config.GetOptionConfiguration(key).Id;

            // Reusing the core license's algorithm keeps the identifier here of the same kind as
            // in the original file.
            this.currentAlgorithmIdentifier = license.CurrentAlgorithmIdentifier;
            this.AddIdentifierAlgorithm(this.currentAlgorithmIdentifier);

            this.InitializeCurrentIdentifiers();
            this.currentIdentifier = this.CurrentIdentifiers[0];

            this.InstallationName = key.ToString();
            this.InstallationID = activationCode?.InstallationID;
            this.LicenseID = key.Information.LicenseId;

            this.LicenseCounter = activationCode != null ? activationCode.LicenseCount : license.LicenseCounter;
        }

        #region Public Methods

        public void SaveLicenseFile()
        {
            string signature = string.Empty;
            // The signature date is stamped in UTC just before the signature is produced, and the
            // signed content is then written to LicenseFilePath.
            this.SignatureDate = DateTime.UtcNow;
                        
            this.GetWritableLicenseFile(ref signature);

            this.WriteLicenseFile(LicenseFilePath, signature);
        }

        public bool LoadFile()
        {
            // A missing file returns false instead of throwing.
            return File.Exists(LicenseFilePath) && this.Load(File.ReadAllText(LicenseFilePath));
        }

        public void DeleteLicenseFile()
        {
            // Also removes the file at IdentifierAlgorithmPath when that file exists.
            File.Delete(this.LicenseFilePath);

            if (File.Exists(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath))
                File.Delete(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath);
        }

        public bool IsValid()
        {
            if (this.ValidateIdentifier())
                return true;

            this.licenseError = new LicenseError(9005, 5004);
            return false;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Same first-identifier-only comparison as in the core license.
        /// </summary>
        private bool ValidateIdentifier()
        {
            if (base.AuthorizedIdentifiers.Count == 0)
                return false;

            return base.AuthorizedIdentifiers[0] == this.currentIdentifier;
        }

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
        /// The library error wins when either of its numbers is non-zero; otherwise the locally set
        /// error is returned.
        /// </summary>
        public override LicenseError LastError
        {
            get { return base.LastError.ErrorNumber != 0 || base.LastError.ExtendedErrorNumber != 0 ? base.LastError : this.licenseError; }
            set { this.licenseError = value; }
        }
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
