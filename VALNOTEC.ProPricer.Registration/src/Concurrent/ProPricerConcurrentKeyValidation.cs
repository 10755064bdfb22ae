/*
 * Accepts a parsed key as a concurrent key only if it exists, reports itself concurrent, and has a
 * license id and password of exactly their maximum lengths; the shared base checks then decide.
 */
namespace VALNOTEC.ProPricer.Registration.Concurrent
{
    using VALNOTEC.Registration.Key;

    internal sealed class ProPricerConcurrentKeyValidation : KeyValidation<ProPricerProductKey, ProPricerInformation>
    {
        public override ProductKeyStatus Validate(ProPricerProductKey key)
        {
            if (key == null)
            {
                return ProductKeyStatus.Invalid;
            }

            if (!key.IsConcurrent())
            {
                return ProductKeyStatus.Invalid;
            }

            // The match must be exact: an id one character shorter than LicenseIdMaxLenght is
            // Invalid.
            if (key.Information.LicenseId.ToString().Length != key.Information.LicenseIdMaxLenght ||
                key.Information.Password.Length != key.Information.PasswordMaxLenght)
            {
                return ProductKeyStatus.Invalid;
            }

            return ValidateBase(key);
        }
    }
}
