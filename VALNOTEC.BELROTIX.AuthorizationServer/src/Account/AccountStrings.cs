/*
 * Collects the fixed text the account pages use: button names, route and field names, and
 * user-facing error messages. They are kept as static readonly strings so every caller reads one
 * shared value.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Account
{
    public class AccountStrings
    {
        /// <summary>
        /// The Btn values are plain identifiers, so any code that compares against them must use
        /// the same text.
        /// </summary>
        public static readonly string BtnActivateByCode = "processKeyByCode";
        public static readonly string BtnActivateOnLine = "processKeyOnline";
        public static readonly string BtnCancelByCode = "cancelByCode";
        public static readonly string BtnChallengeKey = "goToProcessByCode";
        public static readonly string BtnLoginName = "login";
        /// <summary>
        /// These are readable messages; ExternalLoginCallbackName, LoginName and
        /// RegistrationKeyName below are names rather than display text.
        /// </summary>
        public static readonly string ExternalAuthenticationError = "External authentication error.";
        public static readonly string ExternalLoginCallbackName = "ExternalLoginCallback";
        public static readonly string InvalidCredentialsErrorMessage = "Invalid username or password";
        public static readonly string InvalidProductKey = "The product key doesn't have the correct format";
        public static readonly string InvalidWindowsUser = "Invalid windows user";
        public static readonly string LoginName = "Login";
        public static readonly string OptionNotAvailable = "Option not available";
        public static readonly string RegistrationKeyName = "RegistrationKey";
    }
}
