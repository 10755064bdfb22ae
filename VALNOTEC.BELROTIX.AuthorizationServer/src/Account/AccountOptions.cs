/*
 * Fixed switches for the account login and logout flow. Being static readonly rather than const,
 * they are set once when the type initializes and cannot be reassigned afterwards.
 */
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Account
{
    public class AccountOptions
    {
        public static readonly bool AllowLocalLogin = true;
        public static readonly bool AllowRememberLogin = false;
        /// <summary>
        /// The length of a remembered login, thirty days, kept as a TimeSpan so it can be added
        /// directly to a DateTime.
        /// </summary>
        public static readonly TimeSpan RememberMeLoginDuration = TimeSpan.FromDays(30);
        public static readonly bool ShowLogoutPrompt = false;
        public static readonly bool AutomaticRedirectAfterSignOut = true;
        public static readonly bool ShowLoggedOutView = false;
        public static readonly bool IncludeWindowsGroups = false;
        public static readonly string WindowsAuthenticationSchemeName = "Windows";
    }
}
