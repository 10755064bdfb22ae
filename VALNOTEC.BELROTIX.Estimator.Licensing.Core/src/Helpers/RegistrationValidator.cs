/*
 * Updates a RegistrationInfo in place, and only the first matching branch runs. A flag that is
 * already Expired, an empty key or a clock that has gone backwards sets the status. Otherwise the
 * key's expiration rule may set Expired once the date has passed or the use count has run out.
 * CurrentDate is stamped with the current time at the end.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers
{
    public static class RegistrationValidator
    {
        internal static void Validate(RegistrationInfo registration, ProPricerProductKey ppKey)
        {
            KeyExpirationType expirationType = ppKey.Info.ExpirationType;

            if (registration.Expired)
            {
                registration.KeyStatus = ProductKeyStatus.Expired;
            }
            else if (string.IsNullOrEmpty(registration.Key))
            {
                registration.KeyStatus = ProductKeyStatus.Invalid;
            }
            else if (registration.CurrentDate > DateTime.Now)
            {
                // The stored CurrentDate is later than now, so the clock reads earlier than it did
                // at the last stamp.
                registration.KeyStatus = ProductKeyStatus.Invalid;
            }
            else if (expirationType == KeyExpirationType.ExpirationDate || expirationType == KeyExpirationType.FromStartDay)
            {
                // Reaching the date counts as expired: an ExpirationDate equal to now sets
                // Expired.
                if (DateTime.Now >= registration.ExpirationDate)
                {
                    registration.Expired = true;
                    registration.KeyStatus = ProductKeyStatus.Expired;
                }
            }
            else if (expirationType == KeyExpirationType.ByUsage)
            {
                // Example: with ExpirationCount 5, a UsedCount of 5 sets Expired and a UsedCount
                // of 4 does not.
                if (registration.UsedCount >= ppKey.Info.ExpirationCount)
                {
                    registration.Expired = true;
                    registration.KeyStatus = ProductKeyStatus.Expired;
                }
            }

            registration.KeyStatus = ProductKeyStatus.Valid;
            // Stamped on every call, so the next call's clock-backwards test compares against this
            // moment.
            registration.CurrentDate = DateTime.Now;
        }
    }
}
