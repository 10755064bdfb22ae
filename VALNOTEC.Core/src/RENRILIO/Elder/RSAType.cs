/*
 * Two RSA variants, RSA at 0 and RSA2 at 1.
 */
namespace RENRILIO.Elder
{
    public enum RSAType
    {
        RSA = 0,
        RSA2 = 1
    }
}
