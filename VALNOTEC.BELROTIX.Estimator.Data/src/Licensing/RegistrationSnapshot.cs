/*
 * Wraps a registration identifier around a RegistrationInfoSnapshot holding a key, a usage count,
 * two dates, status flags, a key type and a status byte, all as get/set properties.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Licensing
{
    public sealed class RegistrationSnapshot
    {
        // Full state
        public Guid Id { get; set; }

        public RegistrationInfoSnapshot Info { get; set; }
    }

    public sealed class RegistrationInfoSnapshot
    {
       
        public string Key { get; set; }

        public int UsedCount { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTime CurrentDate { get; set; }

        /// <summary>
        /// Expired is a stored flag here, not derived from ExpirationDate and CurrentDate.
        /// </summary>
        public bool Expired { get; set; }

        public bool NeedsUpdate { get; set; }

        public bool IsRegistered { get; set; }

        public string KeyType { get; set; }

        /// <summary>
        /// A raw byte, with no enum attached in this class.
        /// </summary>
        public byte Status { get; set; }

    }
}
