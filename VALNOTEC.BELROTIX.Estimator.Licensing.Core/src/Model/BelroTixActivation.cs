using com.softwarekey.Client.Licensing;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// A class for managing the Plus-Managed requirements for activating a license.
    /// </summary>
    /// <seealso cref="com.softwarekey.Client.Licensing.License" />
    public sealed class ProPricerActivation
    {
        /// <summary>
        /// Licencse update month period.
        /// </summary>
        private const int LicenseUpdateMonthPeriod = 6;
        
        /// <summary>
        /// Licencse update month period for secure site estimator license.
        /// </summary>
        private const int LicenseUpdateSecureSitePeriod = 12;

        /// <summary>
        /// PRO.PRICER Estimator product key.
        /// </summary>
        internal ProPricerProductKey key;

        /// <summary>
        /// PLUS-Managed license core instance.
        /// </summary>
        internal ProPricerLicenseCore license;

        /// <summary>
        /// Current normal license.
        /// </summary>
        internal IProPricerLicense currentLicense;

        /// <summary>
        /// Internal license to call validation methods.
        /// </summary>
        internal ProPricerTriggerLicense offlineLicense;

        /// <summary>
        /// Internal variable to keep registration information.
        /// </summary>
        internal RegistrationInfo registration;

        /// <summary>
        /// Internal variable to keep the last error description.
        /// </summary>
        internal string error;

        /// <summary>
        /// Current session code.
        /// </summary>
        internal string sessionCode = string.Empty;

        /// <summary>
        /// The constructor loads license state right away, so every status property reflects the
        /// disk contents after construction.
        /// </summary>
        public ProPricerActivation(ProPricerProductKey pKey, string data, RegistrationInfo registration, string algorithm)
        {
            // The concurrent license type is always used as the core, whatever the key's license
            // type.
            license = new ProPricerConcurrentLicense(Configuration.LicenseConfiguration.GetInstance(),
                                                     pKey, data, new SchemaNameIdentifierAlgorithm(algorithm));
            key = pKey;
            this.registration = registration;
            LoadLicense();
        }
        
        /// <summary>Gets a value indicating whether the current estimator license is activated.</summary>
        /// <value><c>true</c> if the current estimator license is activated; otherwise, <c>false</c>
        /// .</value>
        public bool IsActivated
        {
            get;
            private set;
        }

        /// <summary>Gets a value indicating whether the current license is activated using an activation
        /// code.</summary>
        /// <value><c>true</c> if license is activated by code; otherwise, <c>false</c>
        /// .</value>
        public bool IsActivatedByCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a boolean value to indicate whether current license needs updated by the service, or not.
        /// </summary>
        public bool NeedsActivationUpdate
        {
            get;
            private set;
        }

        /// <summary>
        /// Get's the license content of the current license
        /// </summary>
        public string Content => currentLicense.LicenseContent;

        /// <summary>
        /// Gets the identifier algorithm of the current license
        /// </summary>
        public string Algorithm => currentLicense.CurrentIdentifier.Value;

        /// <summary>
        /// Gets a timestamp to indicate when was signed the license.
        /// </summary>
        public System.DateTime SignatureDate => currentLicense.SignatureDate;

        /// <summary>
        /// Gets a timestamp to indicate when the trial license will expire.
        /// </summary>
        public System.DateTime ExpirationDate => currentLicense.ExpirationDate;

        /// <summary>
        /// Gets a licensing id of the acquired register key.
        /// </summary>
        public int LicensingId => currentLicense.LicenseID;

        /// <summary>
        /// Gets a estimator license key type.
        /// </summary>
        public string LicenseKeyType => key.Info.Type.ToString();

        /// <summary>
        /// Gets the current license count as per the content of the license file.
        /// </summary>
        public int LicenseCount => currentLicense?.LicenseCounter ?? -1;

        /// <summary>
        /// Gets the installation unique id as per the content of the license file.
        /// </summary>
        /// <returns>Installation Id</returns>
        public string GetInstallationID()
        {
            // SecureSite keys that use an expiration date have no installation id to show.
            if (key.IsSecureSite() && key.IsExpirationDate())
            {
                return RegistrationStrings.NotAvailable;
            }
            return currentLicense.InstallationID;
        }

        /// <summary>
        /// Gets the license type as per the content of the license file.
        /// </summary>
        /// <returns>License Type</returns>
        public string GetLicenseType()
        {
            // Maps key license types to display text; any other value gives "Invalid".
            if (key.Info.LicenseType == KeyLicenseType.Concurrent)
            {
                return "Concurrent";
            }
            if (key.Info.LicenseType == KeyLicenseType.PrevFormatConcurrent)
            {
                return "Concurrent (Prev)";
            }
            if (key.Info.LicenseType == KeyLicenseType.Single)
            {
                return "Single";
            }
            if (key.Info.LicenseType == KeyLicenseType.PrevFormatSingle)
            {
                return "Single (Prev)";
            }
            return "Invalid";
        }

        /// <summary>
        /// Loads the license file information.
        /// </summary>
        private void LoadLicense()
        {
            // The session code is reset before each load so that the next service call uses a
            // fresh value.
            RefreshSessionCode();

            currentLicense = license;
            // The normal license is tried first; the code-based trigger license is only a fallback
            // when that fails.
            bool valid = license.LoadFile();
            bool siteSecure = key.IsSecureSite();
            
            if (!valid)
            {
                // Reuses an existing trigger license so that a reload after a code action keeps
                // its counter.
                if (offlineLicense == null)
                {
                    offlineLicense = new ProPricerTriggerLicense(null, 
                                                Configuration.LicenseConfiguration.GetInstance(),
                                                license, key);
                }

                // Assigning here makes valid reflect whichever license actually loaded.
                if (valid = offlineLicense.LoadFile())
                {
                    currentLicense = offlineLicense;
                    IsActivatedByCode = true;
                }
                else
                {
                    // If neither file loads, a SecureSite key is still treated as a code-managed
                    // license, which blocks the online operations.
                    IsActivatedByCode = siteSecure;
                }
            }
            bool expirable = key.Info.ExpirationType != KeyExpirationType.None;
            bool isAPIEdition = key.IsEdition(KeyEditionType.API);
            // Update intervals: 12 months for SecureSite and 6 for others. For example, a license
            // signed on 1 Jan with the 6-month period needs an update from 1 Jul onward.
            int monthPeriod = siteSecure ? LicenseUpdateSecureSitePeriod : LicenseUpdateMonthPeriod;
            bool needsActivationUpdate = currentLicense.SignatureDate.AddMonths(monthPeriod)
                                                .CompareTo(System.DateTime.UtcNow) <= 0;
            // && binds tighter than ||, so an expirable SecureSite key counts as activated even
            // when no valid file exists.
            IsActivated = valid && currentLicense.IsValid() || siteSecure && expirable;
            // Update prompts apply only to activated, non-expiring, non-API licenses.
            NeedsActivationUpdate = IsActivated && (needsActivationUpdate || registration.NeedsUpdate) && 
                                                    !isAPIEdition && !expirable;
        }
        
        private void EnsureIsNormalLicense()
        {
            if (IsActivatedByCode)
            {
                throw new BelroTixActivationException(RegistrationStrings.InvalidLicenseMethod);
            }
        }

        private void EnsureIsNotActivated()
        {
            if (IsActivated)
            {
                throw new BelroTixActivationException(RegistrationStrings.ProductActivated);
            }
        }

        private void RefreshSessionCode()
        {
            license.ResetSessionCode();
            sessionCode = license.CurrentSessionCode;
        }

        private void RefreshActivationData()
        {
            // The pending-update flag is cleared before reloading so that NeedsActivationUpdate
            // recalculates without it.
            registration.NeedsUpdate = false;
            LoadLicense();
        }

        /// <summary>
        /// Activates the PRO.PRICER Estimator by connecting to the PRO.PRICER Estimator Activation Web Service.
        /// </summary>
        /// <returns>True, if the activation was successful. Otherwise it will throw an exception.</returns>
        public bool ActivateOnline()
        {
            // The guards run before the try block, so their exceptions are not rewrapped with the
            // last error text.
            EnsureIsNotActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;
                // The key string is recorded as the installation name before the service call.
                license.InstallationName = key.Key;

                if (license.ActivateOnline(key.Info.LicenseId, key.Info.Password))
                {
                    RefreshActivationData();
                    return IsActivated;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                // Prefers the translated licensing error and falls back to the raw exception
                // message.
                throw new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription)
                                                        ? ex.Message : LastErrorDescription);
            }
        }

        private void EnsureIsActivated()
        {
            if (!IsActivated)
            {
                throw new BelroTixActivationException(RegistrationStrings.LicenseNotActivated);
            }
        }

        /// <summary>
        /// Deactivates the PRO.PRICER Estimator online.
        /// </summary>
        /// <remarks>
        /// This operation must remove all license information.
        /// </remarks>
        /// <returns>
        /// True, if the deactivation was successful. Otherwise, an exception will be thrown.
        /// </returns>
        public bool DeactivateOnline()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                if (license.DeactivateOnline())
                {
                    // Local content is cleared only after the service confirms, so a failed call
                    // leaves the license in place.
                    license.ClearLicenseContent();
                    RefreshActivationData();
                    // Success means the reload no longer sees an activated license.
                    return !IsActivated;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                throw  new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription)
                                                            ? ex.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Gets an updated license on line.
        /// </summary>
        /// <remarks>
        /// We needs update license if:
        ///   1) We don't have any content.
        ///   2) We have 6 months without connect to the web service.
        ///   3) Our installation has been deactivated.
        /// </remarks>
        /// <returns>
        /// True, if the license has been refreshed successfully otherwise, an exception will be thrown.
        /// </returns>
        public bool RefreshLicenseOnline()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;
                if (license.RefreshLicense())
                {
                    // A refresh reported as successful may still carry an error code; any code
                    // other than Success is treated as failure.
                    if (LastErrorCode != ActivateLicenseErrorCode.Success)
                    {
                        throw new BelroTixActivationException(LastErrorDescription);
                    }
                    RefreshActivationData();
                    return IsActivated;
                }
                else
                {
                    // After a deactivated-installation result the state is not reloaded, so
                    // LastErrorCode still holds that code for the caller.
                    if (!(license.LastErrorCode == ActivateLicenseErrorCode.DeactivatedInstallation))
                    {
                        RefreshActivationData();
                    }
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                throw new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription) 
                                                        ? ex.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Activates PRO.PRICER Estimator by applying an activation code.
        /// </summary>
        /// <param name="code">Activation code.</param>
        /// <returns>True, if the activation was successful otherwise, an exception will be thrown.</returns>
        public bool ActivateByCode(ProPricerActivationCode code)
        {
            EnsureIsNotActivated();
            
            // The edition check runs before code validation so that a wrong-edition code gives its
            // own message.
            if (!code.ValidateEditionCode(key))
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_InvalidForCurrentEdition);
            }

            if (!code.ValidateCode())
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_ValidationFailed);
            }
            
            try
            {
                offlineLicense = new ProPricerTriggerLicense(code, 
                                                             Configuration.LicenseConfiguration.GetInstance(),
                                                             license, key);
                // The trigger license file is written before reloading, because LoadLicense falls
                // back to that file.
                offlineLicense.SaveLicenseFile();
                RefreshActivationData();
                return IsActivated;
            }
            catch (System.Exception ex)
            {
                throw new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription) 
                                                            ? ex.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Deactivates the PRO.PRICER Estimator by clearing the license content.
        /// </summary>
        public void DeactivateByCode()
        {
            EnsureIsActivated();
            
            try
            {
                // Clearing the normal license content is the whole local deactivation; the trigger
                // license file is not removed here.
                license.ClearLicenseContent();
                RefreshActivationData();
            }
            catch (System.Exception ex)
            {
                throw new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription) 
                                                            ? ex.Message : LastErrorDescription);
            }
        }


        /// <summary>
        /// Refreshes the PRO.PRICER Estimator by applying a refresh value.
        /// </summary>
        /// <param name="code">The activation code.</param>
        /// <returns>True, if the refresh was successful otherwise, an exception will be thrown.</returns>
        public bool RefreshLicenseByCode(ProPricerActivationCode code)
        {
            EnsureIsActivated();
            
            if (!code.ValidateEditionCode(key))
            {
                throw new BelroTixActivationException(RegistrationStrings.RefreshCode_InvalidForCurrentEdition);
            }

            if (!code.ValidateCode())
            {
                throw new BelroTixActivationException(RegistrationStrings.RefreshCode_ValidationFailed);
            }

            try
            {
                // The normal content is cleared so that the reload falls through to the refreshed
                // trigger license.
                license.ClearLicenseContent();
                if (offlineLicense == null)
                {
                    offlineLicense = new ProPricerTriggerLicense(code, 
                                                        Configuration.LicenseConfiguration.GetInstance(), 
                                                        license, key);
                }
                else
                {
                    // An existing trigger license only gets the new counter and is not rebuilt
                    // from the code.
                    offlineLicense.LicenseCounter = code.LicenseCount;
                }

                offlineLicense.SaveLicenseFile();
                RefreshActivationData();
                return IsActivated;
            }
            catch (System.Exception ex)
            {
                throw new BelroTixActivationException(string.IsNullOrEmpty(LastErrorDescription) 
                                                        ? ex.Message : LastErrorDescription);
            }
        }

        internal PlusManagedErrorCode LastErrorPManagedCode
        {
            get
            {
                return currentLicense.LastErrorPManagedCode;
            }
        }

        internal ActivateLicenseErrorCode LastErrorCode
        {
            get
            {
                return currentLicense.LastErrorCode;
            }
        }

        /// <summary>
        /// Gets the last error description.
        /// </summary>
        public string LastErrorDescription
        {
            get
            {
                // A web service failure overrides any licensing error code.
                if (LastErrorPManagedCode == PlusManagedErrorCode.WebServiceFailed)
                {
                    return RegistrationStrings.WebServiceFailed;
                }

                switch (LastErrorCode)
                {
                    case ActivateLicenseErrorCode.DeactivatedInstallation:
                        return RegistrationStrings.DeactivatedInstallation;
                    case ActivateLicenseErrorCode.EncryptionRequired:
                    case ActivateLicenseErrorCode.SignatureRequired:
                    case ActivateLicenseErrorCode.DecryptionFailure:
                    case ActivateLicenseErrorCode.VerificationFailure:
                    case ActivateLicenseErrorCode.SecurityCheckFailure:
                        return RegistrationStrings.SecurityCheckFailed;
                    case ActivateLicenseErrorCode.InvalidEncryptionId:
                    case ActivateLicenseErrorCode.InvalidParameters:
                    case ActivateLicenseErrorCode.InvalidComputerId:
                    case ActivateLicenseErrorCode.InvalidActivationData:
                    case ActivateLicenseErrorCode.InvalidProductId:
                    case ActivateLicenseErrorCode.InvalidProdOptionId:
                    case ActivateLicenseErrorCode.InvalidProductVersion:
                    case ActivateLicenseErrorCode.InvalidOptionType:
                    case ActivateLicenseErrorCode.InvalidLicenseStatus:
                    case ActivateLicenseErrorCode.InvalidIPAddress:
                    case ActivateLicenseErrorCode.InvalidSystemTime:
                    case ActivateLicenseErrorCode.InvalidXmlDocument:
                        return RegistrationStrings.InvalidData;
                    case ActivateLicenseErrorCode.NoRemaningActivations:
                        return RegistrationStrings.NoMoreActivations;
                    case ActivateLicenseErrorCode.PLUSManagedAccessNotEnabled:
                        return RegistrationStrings.AccessNotEnabled;
                    case ActivateLicenseErrorCode.Success:
                        // Success gives an empty string, which the catch blocks treat as no
                        // description, so they fall back to the exception message.
                        return string.Empty;
                    case ActivateLicenseErrorCode.UnregisteredCustomer:
                        return RegistrationStrings.CustomerNotRegistered;
                    default:
                        // Codes not mapped here use the stored error text if any, otherwise a
                        // generic message.
                        if (!string.IsNullOrEmpty(error))
                        {
                            return error;
                        }
                        return RegistrationStrings.UnknownError;
                }
            }
        }
    }
}
