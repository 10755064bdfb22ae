/*
 * Encrypts and decrypts license text with AES. The key and IV are derived through
 * Rfc2898DeriveBytes from a password chosen by LicenseContentType and one fixed salt. EncryptData
 * turns the string into UTF-16 bytes before encrypting, and DecryptData turns the bytes back. Both
 * sides must pass the same content type to get the same key and IV.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using System.Security.Cryptography;
using System.Text;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers
{
    public class EncryptionSecurity
    {
        /// <summary>
        /// Every content type shares this salt; changing it or either password leaves all data
        /// encrypted earlier undecryptable.
        /// </summary>
        private static readonly byte[] keySaltBytes = Encoding.ASCII.GetBytes("KEY_SALT_PLACEHOLDER");

        private static readonly string registrationPassword = "REGISTRATION_PASSWORD_PLACEHOLDER";

        private static readonly string algorithmPassword = "ALGORITHM_PASSWORD_PLACEHOLDER";

        public static byte[] EncryptData(string clearText, LicenseContentType type)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            // This constructor runs 1000 PBKDF2 iterations with HMAC-SHA1. The first 32 bytes
            // become the AES-256 key and the next 16 the IV, so the two GetBytes calls must stay
            // in this order.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(GetPassword(type), keySaltBytes);
            return Encrypt(clearBytes, key.GetBytes(32), key.GetBytes(16));
        }

        private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            AesCryptoServiceProvider aesCSP = new AesCryptoServiceProvider();
            aesCSP.Key = Key;
            aesCSP.IV = IV;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aesCSP.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearData, 0, clearData.Length);
                    // Close flushes the final padded block into ms, so ToArray must come after it;
                    // ToArray still works on the MemoryStream once it is closed.
                    cs.Close();
                    return ms.ToArray();
                }
            }
        }

        public static string DecryptData(byte[] cipherBytes, LicenseContentType type)
        {
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(GetPassword(type), keySaltBytes);
            byte[] clearBytes = Decrypt(cipherBytes, key.GetBytes(32), key.GetBytes(16));
            return Encoding.Unicode.GetString(clearBytes);
        }

        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
            aesProvider.Key = Key;
            aesProvider.IV = IV;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // Decryption also writes through a CryptoStream in write mode. With the default
                // PKCS7 padding, a wrong key or altered data normally makes Close throw
                // CryptographicException rather than return bytes.
                using (CryptoStream cs = new CryptoStream(ms, aesProvider.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherData, 0, cipherData.Length);
                    cs.Close();
                    return ms.ToArray();
                }
            }
        }

        private static string GetPassword(LicenseContentType type)
        {
            if (type == LicenseContentType.Algorithm)
            {
                return algorithmPassword;
            }
            else if (type == LicenseContentType.Registration)
            {
                return registrationPassword;
            }

            return null;
        }
    }
}
