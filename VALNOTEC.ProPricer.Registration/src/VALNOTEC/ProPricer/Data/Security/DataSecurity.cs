/*
 * Wraps RegistrationSecurity's encrypt and decrypt calls with one fixed password, so callers pass
 * only the text.
 */
#region

using System.Diagnostics;
using VALNOTEC.Registration;

#endregion

namespace VALNOTEC.ProPricer.Data.Security
{
    internal class DataSecurity
    {
        #region Properties

        /// <summary>
        /// Hides this field from debugger variable windows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly string password = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        #endregion

        #region Public Methods

        public static string Encrypt(string text)
        {
            return RegistrationSecurity.EncryptData(text, password);
        }

        public static string Decrypt(string text)
        {
            return RegistrationSecurity.DecryptData(text, password);
        }

        #endregion
    }
}
