/*
 * Tells EncryptionSecurity which password to derive its AES key and IV from.
 */
namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum LicenseContentType
    {
        Activation, Registration, Algorithm
    }
}
