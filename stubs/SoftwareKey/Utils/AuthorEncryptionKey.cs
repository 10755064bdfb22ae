// Stands in for com.softwarekey.Client.Utils.AuthorEncryptionKey of the SoftwareKey licence client.
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.softwarekey.Client.Utils
{
    /// <summary>
    /// The author's envelope and its key, as issued with the product. Licence files written by the client
    /// are sealed with it, and a file loads only when its seal matches.
    /// </summary>
    public class AuthorEncryptionKey
    {
        private readonly byte[] sealKey;

        public AuthorEncryptionKey(string envelopeKey, string envelope)
        {
            if (string.IsNullOrWhiteSpace(envelopeKey)) throw new ArgumentNullException(nameof(envelopeKey));
            if (string.IsNullOrWhiteSpace(envelope)) throw new ArgumentNullException(nameof(envelope));

            using (var sha = SHA256.Create())
            {
                sealKey = sha.ComputeHash(Encoding.UTF8.GetBytes(envelopeKey.Trim() + "\n" + envelope.Trim()));
            }
        }

        internal string Seal(string text)
        {
            using (var hmac = new HMACSHA256(sealKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
