/*
 * Manages the license lifecycle of an installation: online activation, activation by XML request
 * and response, and offline activation by challenge code, with matching deactivation and refresh
 * paths. Most operations check state with the Ensure guards, clear `error`, call into `license`,
 * and on success call RefreshActivationData, which reloads the license files and recomputes
 * IsActivated, IsActivatedByCode and NeedsActivationUpdate. The request and response flows share
 * `sessionCode`: the request method resets it and the matching Check...Response method passes it
 * back, so both must run on the same instance in that order. A static instance, set by each
 * constructor or built lazily by the Activation property, backs the public static members. Most
 * failures surface as ProPricerActivationException, whose message prefers LastErrorDescription
 * over the raw exception message.
 */
using System;
using System.Xml;
using com.softwarekey.Client;
using com.softwarekey.Client.Licensing;
using VALNOTEC.ProPricer.Registration.Configuration;
using VALNOTEC.Registration.Key;

namespace VALNOTEC.ProPricer.Registration
{
    public sealed class ProPricerActivation
    {
        /// <summary>
        /// Months after the current license's SignatureDate before LoadLicense flags an activation
        /// update, used for keys that are not secure-site keys.
        /// </summary>
        private const Int32 LicenseUpdateMonthPeriod = 6;
        /// <summary>
        /// The same period for secure-site keys. A license signed 12 or more months ago is due, and
        /// one signed 11 months ago is not.
        /// </summary>
        private const Int32 LicenseUpdateSecureSitePeriod = 12;
        /// <summary>
        /// Captured by RefreshSessionCode when a request is generated. It is passed with the
        /// response document to the manual activate, deactivate and refresh calls, so a response
        /// must be checked on the instance that made the request.
        /// </summary>
        internal string sessionCode = string.Empty;
        /// <summary>
        /// Cleared at the start of each operation. LastErrorDescription falls back to it only when
        /// the error code maps to no message.
        /// </summary>
        internal string error;
        /// <summary>
        /// The file-based license used by the online and request/response paths. Both constructors
        /// set it, and LoadLicense always tries it first.
        /// </summary>
        internal ProPricerLicenseCore license;
        /// <summary>
        /// Trigger license used for code activation. LoadLicense creates one whenever the file
        /// license fails to load, and ActivateCode and RefreshLicenseCode also create one.
        /// </summary>
        internal ProPricerTriggerLicense offlineLicense;
        /// <summary>
        /// Whichever license LoadLicense settled on. Error codes, InstallationID and the file
        /// deleted by DeactivateCode and RefreshLicenseCode all come from it.
        /// </summary>
        internal IProPricerLicense currentLicense;
        internal ProPricerProductKey key;

        /// <summary>
        /// Shared instance used by the static members. Each constructor overwrites it, so the most
        /// recently built instance wins.
        /// </summary>
        private static ProPricerActivation activation;

        /// <summary>
        /// Always builds a ProPricerLicense with the given algorithm name, whatever the key's
        /// license type, then loads the license files.
        /// </summary>
        internal ProPricerActivation(string licenseFilePath, ProPricerProductKey pKey, string algorithmName)
        {
            license = new ProPricerLicense(LicenseConfiguration.GetInstance(), pKey, licenseFilePath, algorithmName);
            // `key` must be assigned before LoadLicense, because LoadLicense reads
            // key.IsSecureSite() and key.Information.
            key = pKey;
            
            LoadLicense();

            ProPricerActivation.activation = this;
        }

        /// <summary>
        /// Picks the concurrent license class when the key's LicenseType is Concurrent, and the
        /// plain file license otherwise.
        /// </summary>
        internal ProPricerActivation(string licenseFilePath, ProPricerProductKey pKey)
        {
            if (pKey.Information.LicenseType == KeyLicenseType.Concurrent) 
            {
                license = new ProPricerConcurrentLicense(LicenseConfiguration.GetInstance(), pKey, licenseFilePath);
            } else {
                license = new ProPricerLicense(LicenseConfiguration.GetInstance(), pKey, licenseFilePath);
            }
            
            key = pKey;

            LoadLicense();

            ProPricerActivation.activation = this;
        }

        /// <summary>
        /// Rejects the online and request/response paths once the installation was activated by
        /// code. Those installations go through the challenge-code methods instead.
        /// </summary>
        void EnsureIsNormalLicense()
        {
            if (IsActivatedByCode)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.InvalidLicenseMethod);
            }
        }

        void EnsureIsNotActivated()
        {
            if (IsActivated)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.ProductActivated);
            }
        }

        /// <summary>
        /// Returns false when the server call fails. On success the license is reloaded from disk
        /// and the recomputed IsActivated is returned, so this can still be false if the loaded
        /// license does not validate.
        /// </summary>
        public bool ActivateOnline()
        {
            EnsureIsNotActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                // The key's string form becomes the installation name sent with the activation.
                license.InstallationName = key.ToString();

                if (license.ActivateOnline(key.Information.LicenseId, key.Information.Password))
                {
                    RefreshActivationData();

                    return IsActivated;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // LastErrorDescription is empty when the last code is Success. In that case the
                // original exception's message is used.
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Resets the session code before building the request, so the code stored here is the one
        /// CheckActivationResponse later sends with the response.
        /// </summary>
        public string GetActivationRequest()
        {
            EnsureIsNotActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                RefreshSessionCode();

                return license.GetActivationInstallationLicenseFileRequest(key.Information.LicenseId, key.Information.Password);
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Parses the response as XML. Malformed XML becomes InvalidLicenseFormat with the parse
        /// error as inner exception. An existing ProPricerActivationException is rethrown unchanged
        /// instead of being rewrapped by the general catch.
        /// </summary>
        public bool CheckActivationResponse(string response)
        {
            EnsureIsNotActivated();
            EnsureIsNormalLicense();

            error = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);

                license.ActivateManually(doc.DocumentElement, sessionCode);
            }
            catch (XmlException ex)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.InvalidLicenseFormat, ex);
            }
            catch (ProPricerActivationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }

            // The reload runs outside the try, so an exception thrown while reloading propagates
            // as is.
            RefreshActivationData();
            
            return IsActivated;
        }

        /// <summary>
        /// Applies no state guard; the returned code carries the Activation process type.
        /// </summary>
        public ProPricerActivationCode CreateChallengeActivationCode()
        {
            return ProPricerActivationCode.CreateChallengeActivationCode(this, CodeProcessType.Activation);
        }
        
        /// <summary>
        /// Checks only that the installation is not yet activated, with no EnsureIsNormalLicense.
        /// The edition check runs before the code's own validation, so a code for another edition
        /// reports the edition error.
        /// </summary>
        public bool ActivateCode(ProPricerActivationCode code)
        {
            EnsureIsNotActivated();
            
            if (!code.ValidateEditionCode(key)) {
                throw new ProPricerActivationException(Resources.RegistrationStrings.ActivationCode_InvalidForCurrentEdition);
            }

            if (!code.ValidateCode()) {
                throw new ProPricerActivationException(Resources.RegistrationStrings.ActivationCode_ValidationFailed);
            }
            
            try
            {
                // The trigger license is built from the code and the file license, then written to
                // disk. Reloading picks it up through LoadLicense's fallback when the file license
                // does not load.
                offlineLicense = new ProPricerTriggerLicense(code, LicenseConfiguration.GetInstance(), license, key);
                
                offlineLicense.SaveLicenseFile();

                RefreshActivationData();
                
                return IsActivated;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }


        void EnsureIsActivated()
        {
            if (!IsActivated)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.ProductNotActivated);
            }
        }

        /// <summary>
        /// The meaning is inverted compared with activation: true means that, after reloading, the
        /// installation is no longer activated.
        /// </summary>
        internal bool DeactivateOnline()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                if (license.DeactivateOnline())
                {
                    RefreshActivationData();

                    return !IsActivated;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Deletes the local license file before building the request, so the license is gone even
        /// if no response ever comes back. IsActivated is not recomputed here, which lets
        /// CheckDeactivateResponse still pass EnsureIsActivated on this instance.
        /// </summary>
        internal string GetDeactivateRequest()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                RefreshSessionCode();

                license.DeleteLicenseFile();
                
                return license.GetDeactivateInstallationRequest();
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Follows the same parse-and-wrap pattern as CheckActivationResponse and returns true when
        /// the reload finds no active license.
        /// </summary>
        internal bool CheckDeactivateResponse(string response)
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            error = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);

                license.DeactivateManually(doc.DocumentElement, sessionCode);
            }
            catch (XmlException ex)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.InvalidLicenseFormat, ex);
            }
            catch (ProPricerActivationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }

            RefreshActivationData();
            
            return !IsActivated;
        }

        /// <summary>
        /// Builds a code with the Deactivation process type from this instance's current state.
        /// </summary>
        ProPricerActivationCode CreateChallengDeactivationCode()
        {
            return ProPricerActivationCode.CreateChallengeActivationCode(this, CodeProcessType.Deactivation);
        }

        /// <summary>
        /// The code is created before the license file is deleted, so it is built while the license
        /// is still loaded. It works for both code-activated and normally activated installations,
        /// because the file deleted is whichever one currentLicense points to.
        /// </summary>
        internal ProPricerActivationCode DeactivateCode()
        {
            EnsureIsActivated();
           
            try
            {
                ProPricerActivationCode code = CreateChallengDeactivationCode();
 
                currentLicense.DeleteLicenseFile();
                
                RefreshActivationData();
                
                return code;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// A true result with a non-Success error code is turned into an exception. The general
        /// catch then rewraps it with the same LastErrorDescription.
        /// </summary>
        public bool RefreshLicenseOnline()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                if (license.RefreshLicense())
                {
                    // This check reads the error from currentLicense, while the failure branch
                    // below reads it from `license`.
                    if (LastErrorCode != ActivateLicenseErrorCode.Success)
                    {
                        throw new ProPricerActivationException(LastErrorDescription);
                    }

                    RefreshActivationData();

                    return IsActivated;
                }
                else
                {
                    // When the server reports a deactivated installation, the reload is skipped
                    // and IsActivated keeps its previous value. Any other failure reloads before
                    // returning false.
                    if (license.LastErrorCode != ActivateLicenseErrorCode.DeactivatedInstallation){
                        RefreshActivationData();
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Resets the session code so CheckRefreshLicenseResponse can send the same code back.
        /// </summary>
        public string GetRefreshLicenseRequest()
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            try
            {
                error = null;

                RefreshSessionCode();

                return license.GetLicenseRefreshRequest();
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Follows the same parse-and-wrap pattern as the other response checks and returns the
        /// recomputed IsActivated.
        /// </summary>
        public bool CheckRefreshLicenseResponse(string response)
        {
            EnsureIsActivated();
            EnsureIsNormalLicense();

            error = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);

                license.RefreshLicenseManually(doc.DocumentElement, sessionCode);
            }
            catch (XmlException ex)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.InvalidLicenseFormat, ex);
            }
            catch (ProPricerActivationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }

            RefreshActivationData();

            return IsActivated;
        }

        /// <summary>
        /// Builds a code with the Validation process type, which RefreshLicenseCode consumes.
        /// </summary>
        public ProPricerActivationCode CreateChallengeRefreshLicenseCode()
        {
            return ProPricerActivationCode.CreateChallengeActivationCode(this, CodeProcessType.Validation);
        }

        /// <summary>
        /// Has no EnsureIsNormalLicense, so it accepts installations activated either way. It
        /// deletes the current license file before writing the trigger license.
        /// </summary>
        public bool RefreshLicenseCode(ProPricerActivationCode code)
        {
            EnsureIsActivated();

            if (!code.ValidateEditionCode(key))
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.RefreshCode_InvalidForCurrentEdition);
            }

            if (!code.ValidateCode())
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.RefreshCode_ValidationFailed);
            }
            
            try
            {
                currentLicense.DeleteLicenseFile();

                // An existing trigger license keeps its other data and only takes the new count
                // from the code. Otherwise a new one is built from the code.
                if (offlineLicense == null)
                {
                    offlineLicense = new ProPricerTriggerLicense(code, LicenseConfiguration.GetInstance(), license, key);
                }
                else
                {
                    offlineLicense.LicenseCounter = code.LicenseCount;
                }
                
                offlineLicense.SaveLicenseFile();

                RefreshActivationData();
                
                return IsActivated;
            }
            catch (Exception e)
            {
                throw new ProPricerActivationException(string.IsNullOrEmpty(LastErrorDescription) ? e.Message : LastErrorDescription);
            }
        }

        /// <summary>
        /// Returns NotAvailable only when the key is both a secure-site key and an expiration-date
        /// key. Otherwise the loaded license's InstallationID is returned.
        /// </summary>
        internal String GetInstallationID()
        {
            if (!key.IsSecureSite() || !key.IsExpirationDate())
            {
                return currentLicense.InstallationID;
            }

            return Resources.RegistrationStrings.NotAvailable;
        }

        /// <summary>
        /// Tries the file license first and falls back to a trigger license built with no code. The
        /// resulting state flags are then derived from whichever license loaded, the key and the
        /// registration data.
        /// </summary>
        void LoadLicense()
        {
            // Resets the session code on every load, including the reload that follows a completed
            // request/response exchange.
            RefreshSessionCode();

            currentLicense = license;
            bool isLicenseValid = license.LoadFile();

            Boolean isSecureSite = key.IsSecureSite();

            if (!isLicenseValid)
            {
                // Try offline activation
                offlineLicense = new ProPricerTriggerLicense(null, LicenseConfiguration.GetInstance(), license, key);

                // The assignment is intentional: isLicenseValid takes the trigger license's load
                // result. If that loads, it becomes the current license and the installation
                // counts as code activated.
                if (isLicenseValid = offlineLicense.LoadFile())
                {
                    currentLicense = offlineLicense;
                    IsActivatedByCode = true;
                }
                else
                {
                    // When neither file loads, a secure-site key is still treated as code
                    // activated, which blocks the online and request/response paths.
                    IsActivatedByCode = isSecureSite;
                }
            }

            var data = (ProPricerRegistrationData)ProPricerRegistrationData.GetRegistrationData(ProPricerRegistrationData.Paths.KeyPath);

            // Checking KeyEditionType.API
            var isKeyApi = key.Information.ExpirationType != KeyExpirationType.Counter;
            var isEditionApi = key.IsEdition(KeyEditionType.API);

            int activationUpdateMonthPeriod = isSecureSite ? LicenseUpdateSecureSitePeriod : LicenseUpdateMonthPeriod;
            // Due when SignatureDate plus the period is at or before now. For a non-secure-site
            // key signed 7 months ago this is true; for one signed 5 months ago it is false.
            bool needsActivationUpdate = currentLicense.SignatureDate.AddMonths(activationUpdateMonthPeriod).CompareTo(DateTime.UtcNow) <= 0;

            // A secure-site key whose expiration type is not Counter counts as activated even when
            // no license file is valid.
            IsActivated = (isLicenseValid && currentLicense.IsValid()) || (isSecureSite && isKeyApi);
            // Only an activated, non-API-edition key with Counter expiration can need an update.
            // It needs one when either the period has elapsed or the registration data asks for
            // one.
            NeedsActivationUpdate = IsActivated && (needsActivationUpdate || data.NeedsUpdate) && !isEditionApi && !isKeyApi;
        }

        /// <summary>
        /// Loads this instance, then calls the static Reload, which loads the shared instance. If
        /// this is the shared instance it loads twice; if no shared instance exists yet, Reload
        /// builds one.
        /// </summary>
        void RefreshActivationData()
        {
            ProPricerRegistrationData.MarkUpdated();
            LoadLicense();
            Reload();
        }

        /// <summary>
        /// The new code is read back from the license right after the reset, so `sessionCode`
        /// always holds the latest code.
        /// </summary>
        void RefreshSessionCode()
        {
            license.ResetSessionCode();
            sessionCode = license.CurrentSessionCode;
        }

        public Boolean IsActivated { get; private set; }
        public Boolean IsActivatedByCode { get; private set; }
        public Boolean NeedsActivationUpdate { get; private set; }

        /// <summary>
        /// Prefers the trigger license's counter whenever one exists, including one created by
        /// LoadLicense that did not load. Falls back to the file license, or -1 if neither exists.
        /// </summary>
        public Int32 LicenseCount
        {
            get
            {
                if (offlineLicense == null)
                {
                    if (license != null)
                    {
                        return license.LicenseCounter;
                    }
                    else
                    {
                        return -1;
                    }
                }

                return offlineLicense.LicenseCounter;
            }
        }

        /// <summary>
        /// Comes from currentLicense, so after a code activation the trigger license's error state
        /// is reported.
        /// </summary>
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
        /// Checked in order: a web-service failure first, then the mapped error codes, then
        /// `error`, then UnknownError. Only a Success code yields an empty string.
        /// </summary>
        public string LastErrorDescription
        {
            get
            {
                if (LastErrorPManagedCode == PlusManagedErrorCode.WebServiceFailed)
                {
                    return Resources.RegistrationStrings.WebServiceFailed;
                }

                switch (LastErrorCode)
                {

                    case ActivateLicenseErrorCode.DeactivatedInstallation:
                        return Resources.RegistrationStrings.DeactivatedInstallation;


                    case ActivateLicenseErrorCode.EncryptionRequired:
                    case ActivateLicenseErrorCode.SignatureRequired:
                    case ActivateLicenseErrorCode.DecryptionFailure:
                    case ActivateLicenseErrorCode.VerificationFailure:
                    case ActivateLicenseErrorCode.SecurityCheckFailure:
                        return Resources.RegistrationStrings.SecurityCheckFailed;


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
                        return Resources.RegistrationStrings.InvalidData;


                    case ActivateLicenseErrorCode.NoRemaningActivations:
                        return Resources.RegistrationStrings.NoMoreActivations;

                    case ActivateLicenseErrorCode.PLUSManagedAccessNotEnabled:
                        return Resources.RegistrationStrings.AccessNotEnabled;

                    case ActivateLicenseErrorCode.Success:
                        return string.Empty;

                    case ActivateLicenseErrorCode.UnregisteredCustomer:
                        return Resources.RegistrationStrings.CustomerNotRegistered;
                }

                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }

                return Resources.RegistrationStrings.UnknownError;
            }
        }

        #region static
        /// <summary>
        /// Created lazily from the stored registration data the first time it is needed, unless a
        /// constructor has already set it.
        /// </summary>
        static ProPricerActivation Activation
        {
            get
            {
                if (activation == null)
                {
                    ProPricerRegistrationData data = ProPricerRegistrationData.GetRegistrationData();

                    activation = new ProPricerActivation(ProPricerRegistrationData.Paths.LicensePath, data.CurrentKey);
                }
                
                return activation;
            }
        }

        /// <summary>
        /// Reloads the shared instance's license files without marking the registration data as
        /// updated.
        /// </summary>
        internal static void Reload()
        {
            Activation.LoadLicense();
        }

        /// <summary>
        /// Static helpers that pass a key and response code with the shared configuration to
        /// ProPricerLicenseCore. They do not touch any instance state.
        /// </summary>
        internal static void ActivateWithChallengeKey(ProPricerProductKey key, ProPricerActivationCode response)
        {
            ProPricerLicenseCore.ActivateWithChallangeCode(key, response, LicenseConfiguration.GetInstance());
        }

        internal static void DeactivateWithChallengeKey(ProPricerActivationCode response)
        {
            ProPricerLicenseCore.DeactivateWithChallengeKey(response, LicenseConfiguration.GetInstance());
        }

        internal static void ValidateWithChallengeKey(ProPricerProductKey key, ProPricerActivationCode response)
        {
            ProPricerLicenseCore.RefreshWithChallangeKey(key, response, LicenseConfiguration.GetInstance());
        }

        public static String GetDeactivationRequest()
        {
            return Activation.GetDeactivateRequest();
        }

        /// <summary>
        /// Reads the `activation` field directly. Calling Activation in the condition has already
        /// ensured it is set.
        /// </summary>
        public static void CheckDeactivationResponse(String response)
        {
            if (!Activation.CheckDeactivateResponse(response))
            {
                throw new ProPricerActivationException(activation.LastErrorDescription);
            }
        }

        /// <summary>
        /// A false result from DeactivateOnline becomes an exception carrying the shared instance's
        /// mapped error description.
        /// </summary>
        public static void Deactivate()
        {
            if (!Activation.DeactivateOnline())
            {
                throw new ProPricerActivationException(activation.LastErrorDescription);
            }
        }

        /// <summary>
        /// Returns the deactivation code the user must pass on. The local license file is already
        /// deleted when this returns.
        /// </summary>
        public static ProPricerActivationCode DeactivateByCode()
        {
            return Activation.DeactivateCode();
        }

        /// <summary>
        /// This and the static properties below read the shared instance. The first access may
        /// construct it, which loads the license files.
        /// </summary>
        public static Boolean IsCodeActivated
        {
            get
            {
                return Activation.IsActivatedByCode;
            }
        }

        public static Boolean IsProductActivated
        {
            get
            {
                return Activation.IsActivated;
            }
        }

        public static String InstallationID
        {
            get
            {
                return Activation.GetInstallationID();
            }
        }

        public static Boolean NeedsUpdate
        {
            get
            {
                return Activation.NeedsActivationUpdate;
            }
        }
        #endregion
    }
}
