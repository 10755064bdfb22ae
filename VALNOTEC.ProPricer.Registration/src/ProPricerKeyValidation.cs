/*
 * Assigns a ProductKeyStatus to a parsed key by checking in a fixed order: null key, master key,
 * edition code (only in Validate), build version, licence id and password lengths, and finally the
 * base class's ValidateBase. Validate and ValidateGeneric differ only in the edition step, and
 * both finish in ValidateCore.
 */
using VALNOTEC.ProPricer.Registration.Edition;
using VALNOTEC.Registration.Key;

namespace VALNOTEC.ProPricer.Registration
{
    internal sealed class ProPricerKeyValidation : KeyValidation<ProPricerProductKey, ProPricerInformation>
    {
        /// <summary>
        /// Validate the inputed productKey and check if it match the product / version
        /// </summary>
        public override ProductKeyStatus Validate(ProPricerProductKey key)
        {
            if (key == null)
            {
                return ProductKeyStatus.InvalidKey;
            }

            // Is Master Key
            if (ProPricerProductKey.IsMasterKey(key))
            {
                return ProductKeyStatus.MasterKey;
            }

            // Wrong product
            if (key.Information.GetEditionCode() != EditionInformation.Code)
            {
                return ProductKeyStatus.InvalidKey;
            }

            return ValidateCore(key);
        }

        public ProductKeyStatus ValidateGeneric(ProPricerProductKey key)
        {
            if (key == null)
            {
                return ProductKeyStatus.InvalidKey;
            }

            // Is Master Key
            if (ProPricerProductKey.IsMasterKey(key))
            {
                return ProductKeyStatus.MasterKey;
            }

            return ValidateCore(key);
        }

        private ProductKeyStatus ValidateCore(ProPricerProductKey key)
        {
            // Wrong version
            if (!ProPricerProductKey.IsCorrectVersion(key))
            {
                return ProductKeyStatus.WrongVersion;
            }

            // The licence id's decimal text and the password must each be exactly their maximum
            // length. Anything shorter is InvalidKey, and ValidateBase never runs for it.
            if ((key.Information.LicenseId.ToString().Length != key.Information.LicenseIdMaxLenght)
                || (key.Information.Password.Length != key.Information.PasswordMaxLenght))
            {
                return ProductKeyStatus.InvalidKey;
            }

            return ValidateBase(key);
        }
    }
}
