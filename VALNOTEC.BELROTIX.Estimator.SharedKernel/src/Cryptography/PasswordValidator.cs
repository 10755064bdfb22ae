/*
 * Checks a password by hashing it again with the stored salt and comparing the result with the
 * stored hash.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Cryptography
{
    public sealed class PasswordValidator
    {
        public bool IsPasswordValid(string password, byte[] salt, byte[] hash)
        {
            if (salt == null)
            {
                throw new ArgumentNullException(nameof(salt));
            }

            if (hash == null)
            {
                throw new ArgumentNullException(nameof(hash));
            }

            var hashGenerator = new HashGenerator();
            var targetHash = hashGenerator.ComputeHash(password, salt);

            // Returning false on a length mismatch also keeps hash[i] within bounds in the loop
            // below.
            if (targetHash.Length != hash.Length)
            {
                return false;
            }

            // Stops at the first differing byte, so the method returns true only when every byte
            // matches.
            for (var i = 0; i < targetHash.Length; i++)
            {
                if (targetHash[i] != hash[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
