using System;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace VALNOTEC.Registration
{
    class RegistrationSecurity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly byte[] keySaltBytes = Encoding.ASCII.GetBytes("KEY_SALT_PLACEHOLDER");

        private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            // Create a MemoryStream to accept the encrypted bytes 
            MemoryStream ms = new MemoryStream();

            Aes alg = new AesCryptoServiceProvider();

            // The algorithm runs in its default CBC mode, so an IV is needed. 
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

            // Write the data and make it do the encryption 
            cs.Write(clearData, 0, clearData.Length);

            // Closing the crypto stream applies the padding and finalizes the encryption. 
            cs.Close();

            byte[] encryptedData = ms.ToArray();

            return encryptedData;
        }

        public static string EncryptData(string clearText, string password)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            // Derive the key and IV from the password and salt. 
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, keySaltBytes);

            // 32 bytes for the key and 16 bytes (the block size) for the IV. 
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return Convert.ToBase64String(encryptedData);

        }

        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            // Create a MemoryStream that is going to accept the 
            // decrypted bytes 
            MemoryStream ms = new MemoryStream();

            Aes alg = new AesCryptoServiceProvider();

            // The algorithm runs in its default CBC mode, so an IV is needed. 
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            // Write the data and make it do the decryption 
            cs.Write(cipherData, 0, cipherData.Length);

            // Closing the crypto stream removes the padding and finalizes the decryption. 
            cs.Close();

            byte[] decryptedData = ms.ToArray();

            return decryptedData;
        }

        public static string DecryptData(string cipherText, string password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            // Derive the key and IV from the password and salt. 
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, keySaltBytes);

            // 32 bytes for the key and 16 bytes (the block size) for the IV. 
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            string clearText = Encoding.Unicode.GetString(decryptedData);

            return clearText;
        }
    }
}
