/*
 * Encrypts and decrypts strings with AES, using a key and IV derived from a password and a fixed
 * salt. EncryptData encodes the text as UTF-16, encrypts it and returns Base64. DecryptData
 * reverses those steps in the opposite order, so both sides must use the same password.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace VALNOTEC.ProPricer.Configuration
{
	internal class ConfigurationSecurity
	{
		#region Private member variables declaration
		private static byte[] keySaltBytes      = { 0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C, 0x44, 0x45, 0x52, 0x53, 0x41, 0x4C, 0x54 };
		#endregion

		#region Methods

		public static string EncryptData(string clearText, string password)
		{
			byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Encoding.UTF8.GetBytes(password), keySaltBytes);
			// The 32 key bytes and 16 IV bytes come from consecutive GetBytes calls on one
			// PasswordDeriveBytes. EncryptData and DecryptData must request them in the same order
			// and sizes to get a matching key and IV.
			byte[] cipherBytes = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return Convert.ToBase64String(cipherBytes);
		}

		public static string DecryptData(string cipherText, string password)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Encoding.UTF8.GetBytes(password), keySaltBytes);
			byte[] clearBytes = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return Encoding.Unicode.GetString(clearBytes);
		}
		#endregion

		#region Private Methods
		private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
		{
			using (AesCryptoServiceProvider rm = new AesCryptoServiceProvider())
			{
				// Set key and IV.
				rm.Key = Key;
				rm.IV = IV;

				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(), CryptoStreamMode.Write))
					{
						// Write encrypted data to the memory stream.
						cs.Write(clearData, 0, clearData.Length);
						// Closing the CryptoStream flushes the final padded block into the memory
						// stream; reading ms before this would miss that block.
						cs.Close();

						// Get encrypted array of bytes.
						return ms.ToArray();
					}
				}
			}
		}

		private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
		{
			using (AesCryptoServiceProvider rm = new AesCryptoServiceProvider())
			{
				// Set key and IV.
				rm.Key = Key;
				rm.IV = IV;

				using (MemoryStream ms = new MemoryStream())
				{
					using (CryptoStream cs = new CryptoStream(ms, rm.CreateDecryptor(), CryptoStreamMode.Write))
					{
						// Decrypt the data and write it to the memory stream.
						cs.Write(cipherData, 0, cipherData.Length);
						// Closing flushes the last block and strips the padding; a wrong password
						// or damaged input can make this throw a CryptographicException.
						cs.Close();

						// Get decrypted array of bytes.
						return ms.ToArray();
					}
				}
			}
		}
		#endregion
	}
}
