/*
 * Encrypts strings to Base64 and decrypts them back with Rijndael in CBC mode. Both methods
 * rebuild the same key and IV on every call, from the password constant and the UTF-8 bytes of the
 * IV constant, so a value only decrypts with the constants that encrypted it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Encrypt
{
    public static class Encrypt
    {
        private const string initVector = "IV_PLACEHOLDER16";
        private const int keysize = 256;

        public const string encryptPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public static string EncryptString(string plainText)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // With a null salt the derivation depends only on the password, so every call yields
            // the same 32 bytes (256 / 8) for the key.
            PasswordDeriveBytes password = new PasswordDeriveBytes(encryptPassword, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform encryptor =
                            symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                            encryptor,
                                            CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0,
                                             plainTextBytes.Length);
                    // FlushFinalBlock pads and writes the last block; without it the final partial
                    // block would never reach the memory stream.
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                }
                // ToArray still works after closing the crypto stream has closed the memory
                // stream. Example: 5 plaintext bytes pad to one 16-byte block, which is 24 Base64
                // characters.
                byte[] cipherTextBytes = memoryStream.ToArray();
                memoryStream.Close();
                return Convert.ToBase64String(cipherTextBytes);
            }
        }

        public static string DecryptString(string cipherText)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes password = new PasswordDeriveBytes(encryptPassword, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
            byte[] plainTextBytes;
            int decryptedByteCount;
            using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                             decryptor,
                                             CryptoStreamMode.Read))
                {
                    // Padding makes the ciphertext longer than the plaintext, so a buffer the size
                    // of the ciphertext always holds the decrypted bytes.
                    plainTextBytes = new byte[cipherTextBytes.Length];
                    // Reads until the buffer is full or the stream ends, without throwing, and
                    // returns the count; the 16-byte example returns 5, and only those bytes are
                    // decoded.
                    decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
    }
}
