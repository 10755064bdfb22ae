namespace VALNOTEC.ProPricer.Registration.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RegistrationStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RegistrationStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VALNOTEC.ProPricer.Registration.Resources.RegistrationStrings", typeof(RegistrationStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access to this service is not enabled for the licence..
        /// </summary>
        internal static string AccessNotEnabled {
            get {
                return ResourceManager.GetString("AccessNotEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LicenseID-UserCode1-UserCode2-Version.
        /// </summary>
        internal static string ActivationCodeFormat {
            get {
                return ResourceManager.GetString("ActivationCodeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activation code failed its integrity check..
        /// </summary>
        internal static string ActivationCode_IntegrityCheckFailed {
            get {
                return ResourceManager.GetString("ActivationCode_IntegrityCheckFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activation code is invalid..
        /// </summary>
        internal static string ActivationCode_Invalid {
            get {
                return ResourceManager.GetString("ActivationCode_Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activation code is not valid for the current edition..
        /// </summary>
        internal static string ActivationCode_InvalidForCurrentEdition {
            get {
                return ResourceManager.GetString("ActivationCode_InvalidForCurrentEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An activation code is required..
        /// </summary>
        internal static string ActivationCode_Required {
            get {
                return ResourceManager.GetString("ActivationCode_Required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activation code could not be validated..
        /// </summary>
        internal static string ActivationCode_ValidationFailed {
            get {
                return ResourceManager.GetString("ActivationCode_ValidationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The identifier algorithm could not be saved..
        /// </summary>
        internal static string AlgorithmCouldNotBeSaved {
            get {
                return ResourceManager.GetString("AlgorithmCouldNotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The challenge key format is invalid. The expected format is {0}..
        /// </summary>
        internal static string ChallengeKey_InvalidFormat {
            get {
                return ResourceManager.GetString("ChallengeKey_InvalidFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The challenge key does not belong to a valid licence..
        /// </summary>
        internal static string ChallengeKey_InvalidLicense {
            get {
                return ResourceManager.GetString("ChallengeKey_InvalidLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The challenge key names an invalid process..
        /// </summary>
        internal static string ChallengeKey_InvalidProcess {
            get {
                return ResourceManager.GetString("ChallengeKey_InvalidProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The challenge key could not be validated..
        /// </summary>
        internal static string ChallengeKey_ValidationFailed {
            get {
                return ResourceManager.GetString("ChallengeKey_ValidationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The call to the licensing web service failed..
        /// </summary>
        internal static string ChallengeKey_WebServiceCallFailed {
            get {
                return ResourceManager.GetString("ChallengeKey_WebServiceCallFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error reading the concurrent licence configuration: {0}.
        /// </summary>
        internal static string ConcurrentErrorReadingConfig {
            get {
                return ResourceManager.GetString("ConcurrentErrorReadingConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The concurrent licence path was not found..
        /// </summary>
        internal static string ConcurrentPathNotFound {
            get {
                return ResourceManager.GetString("ConcurrentPathNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be saved..
        /// </summary>
        internal static string ConfigCouldNotBeSaved {
            get {
                return ResourceManager.GetString("ConfigCouldNotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The customer is not registered..
        /// </summary>
        internal static string CustomerNotRegistered {
            get {
                return ResourceManager.GetString("CustomerNotRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The installation has been deactivated..
        /// </summary>
        internal static string DeactivatedInstallation {
            get {
                return ResourceManager.GetString("DeactivatedInstallation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InstallationID(6 parts)-ProcessType-Session-Version.
        /// </summary>
        internal static string InstallationBaseCodeFormat {
            get {
                return ResourceManager.GetString("InstallationBaseCodeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The identifier algorithm format is invalid..
        /// </summary>
        internal static string InvalidAlgorithmFormat {
            get {
                return ResourceManager.GetString("InvalidAlgorithmFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data is invalid..
        /// </summary>
        internal static string InvalidData {
            get {
                return ResourceManager.GetString("InvalidData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The installation ID is invalid..
        /// </summary>
        internal static string InvalidInstallationID {
            get {
                return ResourceManager.GetString("InvalidInstallationID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The licence format is invalid..
        /// </summary>
        internal static string InvalidLicenseFormat {
            get {
                return ResourceManager.GetString("InvalidLicenseFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The licence method is invalid..
        /// </summary>
        internal static string InvalidLicenseMethod {
            get {
                return ResourceManager.GetString("InvalidLicenseMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The local identifier algorithm is invalid..
        /// </summary>
        internal static string InvalidLocalIdAlgo {
            get {
                return ResourceManager.GetString("InvalidLocalIdAlgo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The registration data is invalid..
        /// </summary>
        internal static string InvalidRegistrationData {
            get {
                return ResourceManager.GetString("InvalidRegistrationData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The session information is invalid..
        /// </summary>
        internal static string InvalidSessionInformation {
            get {
                return ResourceManager.GetString("InvalidSessionInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The key transfer failed..
        /// </summary>
        internal static string KeyTransfer_Failed {
            get {
                return ResourceManager.GetString("KeyTransfer_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no previous version to upgrade the key from..
        /// </summary>
        internal static string KeyUpgrade_NoPreviousVersion {
            get {
                return ResourceManager.GetString("KeyUpgrade_NoPreviousVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No more activations are available..
        /// </summary>
        internal static string NoMoreActivations {
            get {
                return ResourceManager.GetString("NoMoreActivations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not available.
        /// </summary>
        internal static string NotAvailable {
            get {
                return ResourceManager.GetString("NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The product is already activated..
        /// </summary>
        internal static string ProductActivated {
            get {
                return ResourceManager.GetString("ProductActivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The product is not activated..
        /// </summary>
        internal static string ProductNotActivated {
            get {
                return ResourceManager.GetString("ProductNotActivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The refresh code is not valid for the current edition..
        /// </summary>
        internal static string RefreshCode_InvalidForCurrentEdition {
            get {
                return ResourceManager.GetString("RefreshCode_InvalidForCurrentEdition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The refresh code could not be validated..
        /// </summary>
        internal static string RefreshCode_ValidationFailed {
            get {
                return ResourceManager.GetString("RefreshCode_ValidationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving is not supported for previous configurations..
        /// </summary>
        internal static string SaveNotAvailableForPreviousConfigurations {
            get {
                return ResourceManager.GetString("SaveNotAvailableForPreviousConfigurations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The security check failed..
        /// </summary>
        internal static string SecurityCheckFailed {
            get {
                return ResourceManager.GetString("SecurityCheckFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown error..
        /// </summary>
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web service call failed..
        /// </summary>
        internal static string WebServiceFailed {
            get {
                return ResourceManager.GetString("WebServiceFailed", resourceCulture);
            }
        }
    }
}
