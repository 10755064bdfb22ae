/*
 * Checks a product key's own fields in a fixed order and returns the status of the first check
 * that fails. A null key, a wrong edition, a wrong id or password length, an invalid type, fewer
 * than one license or an invalid license kind each give Invalid, and a past fixed date gives
 * Expired.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers
{
    public static class KeyValidator
    {
        internal static ProductKeyStatus Validate(ProPricerProductKey key)
        {
            if (key == null) return ProductKeyStatus.Invalid;
            if (key.Info.GetEditionCode() != KeyEditionType.EstimatorFlex.GetCode()) return ProductKeyStatus.Invalid;
            if (key.Info.LicenseId.ToString().Length != key.Info.LicenseIdMaxLenght || key.Info.Password.Length != key.Info.PasswordMaxLenght) return ProductKeyStatus.Invalid;
            if (key.Info.Type == KeyType.Invalid) return ProductKeyStatus.Invalid;
            // Only ExpirationDate keys can be Expired here; RegistrationValidator checks
            // FromStartDay and ByUsage keys later.
            if (key.Info.ExpirationType == KeyExpirationType.ExpirationDate && DateTime.Now >= key.Info.ExpirationDate) return ProductKeyStatus.Expired;
            if (key.Info.LicensesCount < 1) return ProductKeyStatus.Invalid;
            if (key.Info.LicenseType == KeyLicenseType.Invalid) return ProductKeyStatus.Invalid;

            return ProductKeyStatus.Valid;
        }
    }
}
