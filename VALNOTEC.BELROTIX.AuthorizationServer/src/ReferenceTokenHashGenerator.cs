/*
 * Builds a grant store key by appending ":" and the grant type to a value and hashing the result
 * with Sha256; for example, "h" gives Sha256 of "h:reference_token".
 */
using IdentityServer4.Models;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public static class ReferenceTokenHashGenerator
    {
        private const string KeySeparator = ":";

        public static string GetHashedKey(string value, string grantType = "reference_token")
        {
            return (value + KeySeparator + grantType).Sha256();
        }
    }
}
