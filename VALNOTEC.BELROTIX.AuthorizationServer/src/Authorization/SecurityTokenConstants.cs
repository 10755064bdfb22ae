/*
 * Compile-time constants for security tokens; changing them means recompiling every assembly that
 * uses them.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public static class SecurityTokenConstants
    {
        public const string TokenSignature = "SecutityToken:";
        public const string AuthResource = "authorizationserverlivedata";
    }
}
