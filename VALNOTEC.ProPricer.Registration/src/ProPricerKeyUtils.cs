/*
 * Static entry points that each take a formatted key string, parse it again through
 * ProPricerProductKey.GenerateFromKey, and answer one question: edition name, licence kind, build
 * version, expiration date or validation status. Every call parses separately, so asking several
 * questions about one key reads it several times.
 */
using System;
using VALNOTEC.Registration.Key;

namespace VALNOTEC.ProPricer.Registration
{
    public static class ProPricerKeyUtils
    {
        public static string GetEditionName(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            return productKey.Information.GetEditionName();
        }

        public static bool IsSingleLicense(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            return productKey.IsSingle();
        }

        public static bool IsConcurrentLicense(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            return productKey.IsConcurrent();
        }

        public static bool IsBuildSpecificLicense(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            return productKey.IsBuildSpecific();
        }

        public static string GetVersion(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            return productKey.GetVersion();
        }

        /// <summary>
        /// Keys for which IsExpirationDate is false yield null, never a default DateTime.
        /// </summary>
        public static DateTime? GetExpirationDate(string key)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);
            if (!productKey.IsExpirationDate())
            {
                return null;
            }
            return productKey.Information.ExpirationDate;
        }

        /// <summary>
        /// With fullValidation false the key goes through ValidateGeneric, which skips the
        /// edition-code comparison. With true, keys issued for another edition also come back as
        /// InvalidKey.
        /// </summary>
        public static ProductKeyStatus Validate(string key, bool fullValidation = false)
        {
            var productKey = ProPricerProductKey.GenerateFromKey(key);

            var validation = new ProPricerKeyValidation();
            return fullValidation ? validation.Validate(productKey) : validation.ValidateGeneric(productKey);
        }
    }
}
