/*
 * Base for key validators: subclasses implement Validate and can call ValidateBase for the checks
 * shared by all keys.
 */
using System;

namespace VALNOTEC.Registration.Key
{
    public abstract class KeyValidation<PKey, PInfo>
        where PKey : ProductKey<PInfo>
        where PInfo : ProductInformation
    {

        public abstract ProductKeyStatus Validate(PKey key);

        /// <summary>
        /// Checks run in order and the first failure returns: invalid type, a fixed expiration date
        /// already reached, fewer than one license, then an invalid license type. Only
        /// ExpirationDate is compared with the clock here, so FromStartDay and ByUsage keys pass
        /// this step.
        /// </summary>
        protected ProductKeyStatus ValidateBase(PKey key)
        {
            if (key.Information.Type == KeyType.Invalid)
            {
                return ProductKeyStatus.Invalid;
            }

            if (key.Information.ExpirationType == KeyExpirationType.ExpirationDate && DateTime.Now >= key.Information.ExpirationDate)
            {
                return ProductKeyStatus.Expired;
            }

            if (key.Information.LicensesCount < 1)
            {
                return ProductKeyStatus.Invalid;
            }

            if (key.Information.LicenseType == KeyLicenseType.Invalid)
            {
                return ProductKeyStatus.Invalid;
            }

            return ProductKeyStatus.Valid;
        }
    }
}
