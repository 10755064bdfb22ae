/*
 * Turns a product key into a new RegistrationInfo in three steps. KeyValidator checks the key
 * itself, and an Expired or Invalid result becomes a BelroTixActivationException with the matching
 * message. GetRegistration then builds the record, and RegistrationValidator checks and stamps it
 * in place. The key check comes first, so GetRegistration never gets a null key.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public static class BelroTixRegistration
    {
        public static RegistrationInfo ChangeBelroTixKey(ProPricerProductKey ppKey)
        {
            ProductKeyStatus keyStatus = KeyValidator.Validate(ppKey);
            if (keyStatus == ProductKeyStatus.Expired)
            {
                throw new BelroTixActivationException(RegistrationStrings.Registration_KeyExpired);
            }
            else if (keyStatus == ProductKeyStatus.Invalid)
            {
                throw new BelroTixActivationException(RegistrationStrings.Registration_KeyNotValid);
            }

            RegistrationInfo registration = GetRegistration(ppKey);
            RegistrationValidator.Validate(registration, ppKey);

            return registration;
        }

        private static RegistrationInfo GetRegistration(ProPricerProductKey ppKey)
        {
            string key = ppKey.Key;
            int licenseCount = ppKey.Info.LicensesCount;
            // DateTime.MinValue stays the expiration for None and ByUsage keys, which have no
            // date.
            DateTime expiration = DateTime.MinValue;
            DateTime current = DateTime.Now;

            if (ppKey.Info.ExpirationType == KeyExpirationType.ExpirationDate)
            {
                expiration = ppKey.Info.ExpirationDate;
            }
            else if (ppKey.Info.ExpirationType == KeyExpirationType.FromStartDay)
            {
                // Counts from registration time: with ExpirationCount 30, a key registered now
                // expires at this same time 30 days later.
                expiration = DateTime.Now.AddDays(ppKey.Info.ExpirationCount);
            }
            else if (ppKey.Info.ExpirationType == KeyExpirationType.ByUsage)
            {
                // For ByUsage keys, ExpirationCount takes the place of LicensesCount as the value
                // passed in as UsedCount.
                licenseCount = ppKey.Info.ExpirationCount;
            }

            // New record: a fresh id, Expired and NeedsUpdate false, IsRegistered true, KeyType
            // set to the type's name, and status Valid.
            RegistrationInfo registration = new RegistrationInfo(
                EntityId.NextId(),
                key,
                licenseCount,
                expiration,
                current,
                false,
                false,
                true,
                ppKey.Info.Type.GetName(),
                ProductKeyStatus.Valid
            );

            return registration;
        }
    }
}
