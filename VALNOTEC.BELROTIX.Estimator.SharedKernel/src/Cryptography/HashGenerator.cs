using System;
using System.Security.Cryptography;
using System.Text;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Cryptography
{
    public sealed class HashGenerator
    {
        /// <summary>
        /// Get a byte array hash for the given data input an salt
        /// </summary>
        /// <param name="input">1 way password to generate hash</param>
        /// <param name="salt">Original value of salt</param>
        public byte[] ComputeHash(string input, byte[] salt)
        {
            if (salt == null) throw new ArgumentNullException(nameof(salt));

            // Convert plain text into a byte array.
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            // Allocate array, which will hold plain text and salt.
            byte[] inputWithSalt = new byte[inputBytes.Length + salt.Length];
            // Copy plain text bytes into resulting array.
            for (int data = 0; data < inputBytes.Length; data++)
                inputWithSalt[data] = inputBytes[data];
            // Append salt bytes to the resulting array.
            for (int i = 0; i < salt.Length; i++)
                inputWithSalt[inputBytes.Length + i] = salt[i];

            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(inputWithSalt);
        }
        /// <summary>
        /// Get a string array hash for the given data input
        /// </summary>
        /// <param name="input">1 way password to generate hash</param>
        public string ComputeHash(string input)
        {
            using (SHA256 sha = SHA256.Create())
            {
                //Hash un password
                var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(input));

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
