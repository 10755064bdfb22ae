/*
 * Holds the messages for registration, activation and license checks as static fields, so that all
 * callers share one text for each condition. Most entries are full sentences. AlgorithmFormat and
 * ProductKeyHex_Invalid are composite format strings, and KeyEditionType_EstimatorFlex is a bare
 * name, not a message.
 */
namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public static class RegistrationStrings
    {
        /// <summary>
        /// Static readonly rather than const, so callers read the text at run time instead of
        /// having it copied into their own assemblies when they compile.
        /// </summary>
        public static readonly string AccessNotEnabled = "Access is not enabled by the server.";
        public static readonly string ActivationCode_IntegrityCheckFailed = "Invalid Activation Code. Security verification failed.";
        public static readonly string ActivationCode_Invalid = "Invalid Activation Code.";
        public static readonly string ActivationCode_InvalidForCurrentEdition = "Invalid Activation Code. It is not for this product edition.";
        public static readonly string ActivationCode_Required = "Activation Code is required.";
        public static readonly string ActivationCode_ValidationFailed = "Activation Code could not be validated.";
        /// <summary>
        /// Has two slots joined by an underscore: string.Format(AlgorithmFormat, "A", "B") gives
        /// "A_B". If fewer than two arguments are passed, Format throws FormatException.
        /// </summary>
        public static readonly string AlgorithmFormat = "{0}_{1}";
        public static readonly string CustomerNotRegistered = "Customer not registered.";
        public static readonly string DeactivatedInstallation = "Installation already deactivated.";
        public static readonly string InvalidData = "Invalid activation data.";
        public static readonly string InvalidInstallationID = "Invalid Installation ID.";
        public static readonly string InvalidLicenseMethod = "The process you selected is unavailable for your current license.";
        public static readonly string InvalidSessionInformation = "Invalid Session ID.";
        /// <summary>
        /// Equals the name of the KeyEditionType.EstimatorFlex member and, unlike the entries
        /// around it, is a name rather than a sentence.
        /// </summary>
        public static readonly string KeyEditionType_EstimatorFlex = "EstimatorFlex";
        public static readonly string LicenseExpired = "Your license has expired. Please contact your system administrator.";
        public static readonly string LicenseInvalid = "This license is invalid.";
        public static readonly string LicenseNeedsActivation = "This license needs activation.";
        public static readonly string LicenseNotActivated = "The license has not been activated.";
        public static readonly string LicenseNotDeactivated = "The license has not been deactivated.";
        public static readonly string LicenseNotSync = "The license has not been synchronized.";
        public static readonly string LicenseValid = "This license is valid.";
        public static readonly string MaximunNumberLogins = "You have reached the maximum number of concurrent logins for your license. Please contact your system administrator.";
        public static readonly string NoMoreActivations = "No remaining activations left.";
        public static readonly string NotAvailable = "N/A";
        public static readonly string ProductActivated = "Your product is already activated.";
        /// <summary>
        /// Has one {0} slot for the rejected hex value, so it must go through string.Format with
        /// one argument; ProductKey_Invalid below has no slot.
        /// </summary>
        public static readonly string ProductKeyHex_Invalid = "Invalid Product Key hex value: {0}";
        public static readonly string ProductKey_Invalid = "Invalid Product Key.";
        public static readonly string ProductNotActivated = "Your product is not activated. Please contact your system administrator.";
        public static readonly string RefreshCode_InvalidForCurrentEdition = "Refresh License Code not valid for current edition.";
        public static readonly string RefreshCode_ValidationFailed = "Refresh License Code could not be validated.";
        /// <summary>
        /// BelroTixRegistration.ChangeBelroTixKey throws these two when KeyValidator returns
        /// Expired or Invalid.
        /// </summary>
        public static readonly string Registration_KeyExpired = "Registration Key has expired.";
        public static readonly string Registration_KeyNotValid = "Invalid Registration Key.";
        public static readonly string SecurityCheckFailed = "Security check failed.";
        public static readonly string UnknownError = "Unknown server error. Please contact your system administrator.";
        public static readonly string WebServiceFailed = "Communication failed. Please check your internet connectivity.";
    }
}
