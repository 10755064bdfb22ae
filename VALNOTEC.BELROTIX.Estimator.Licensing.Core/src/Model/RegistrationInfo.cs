/*
 * Mutable record of one registration. The constructor sets every field, and RegistrationValidator
 * later rewrites Expired, KeyStatus and CurrentDate in place. BelroTixRegistration seeds UsedCount
 * from LicensesCount, or from ExpirationCount for ByUsage keys, and sets ExpirationDate to
 * DateTime.MinValue when the key has no date. KeyType holds the key type's name as text, not the
 * enum.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public sealed class RegistrationInfo
    {
        public RegistrationInfo(
            EntityId id,
            string key,
            int usedCount,
            DateTime expirationDate,
            DateTime currentDate,
            bool expired,
            bool needsUpdate,
            bool isRegistered,
            string keyType,
            ProductKeyStatus status)
        {
            Id = id;
            Key = key;
            UsedCount = usedCount;
            ExpirationDate = expirationDate;
            CurrentDate = currentDate;
            Expired = expired;
            NeedsUpdate = needsUpdate;
            IsRegistered = isRegistered;
            KeyType = keyType;
            KeyStatus = status;
        }

        public EntityId Id { get; set; }
        public string Key { get; set; }
        public int UsedCount { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime CurrentDate { get; set; }
        public bool Expired { get; set; }
        public bool NeedsUpdate { get; set; }
        public bool IsRegistered { get; set; }
        public string KeyType { get; set; }
        public ProductKeyStatus KeyStatus { get; set; }
    }
}
