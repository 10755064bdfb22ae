/*
 * Licensing registration entity holding a key, its use count, expiration and current dates, three
 * state flags, a key type and a raw status byte. Instances are built only through the nested
 * Factory, either from raw values or from a RegistrationSnapshot. The snapshot splits the state:
 * the id sits at the top level and every other field sits under a nested Info object. GetSnapshot
 * writes the fields back in that same shape, so a CreateFrom then GetSnapshot pair carries all ten
 * values unchanged. Only the expired flag can change after construction.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Licensing;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model
{
    public class Registration
    {
        private EntityId id;
        private string key;
        private int usedCount;
        private DateTime expirationDate;
        /// <summary>
        /// Stored as given; nothing in this class compares it with expirationDate, so Expired is
        /// never derived from the two dates here.
        /// </summary>
        private DateTime currentDate;
        /// <summary>
        /// The only mutable field, changed through UpdateExpired.
        /// </summary>
        private bool expired;
        private bool needsUpdate;
        private bool isRegistered;
        private string keyType;
        /// <summary>
        /// Copied in and out unchanged; this class gives its values no meaning.
        /// </summary>
        private byte status;

        /// <summary>
        /// Private, so callers must use Factory; every argument is stored as passed, with no range
        /// or null checks.
        /// </summary>
        private Registration(EntityId Id,
                             string Key,
                             int UsedCount,
                             DateTime ExpirationDate,
                             DateTime CurrentDate,
                             bool Expired,
                             bool NeedsUpdate,
                             bool IsRegistered,
                             string KeyType,
                             byte Status)
        {
            this.id = Id;
            this.key = Key;
            this.usedCount = UsedCount;
            this.expirationDate = ExpirationDate;
            this.currentDate = CurrentDate;
            this.expired = Expired;
            this.needsUpdate = NeedsUpdate;
            this.isRegistered = IsRegistered;
            this.keyType = KeyType;
            this.status = Status;
        }

        public EntityId Id { get { return this.id; } }

        public string Key { get { return this.key; } }

        public int UsedCount { get { return this.usedCount; } }

        public DateTime ExpirationDate { get { return this.expirationDate; } }

        public DateTime CurrentDate { get { return this.currentDate; } }

        public bool Expired { get { return this.expired; } }

        public bool NeedsUpdate { get { return this.needsUpdate; } }

        public bool IsRegistered { get { return this.isRegistered; } }

        public string KeyType { get { return this.keyType; } }

        public byte Status { get { return this.status; } }

        /// <summary>
        /// Sets the expired flag; a registration that is already expired can be set back to not
        /// expired.
        /// </summary>
        public void UpdateExpired(bool flag)
        {
            // Assigning the value it already has returns early; with no change tracking after the
            // assignment, the result is the same either way.
            if (this.expired == flag) return;
            this.expired = flag;
        }

        public RegistrationSnapshot GetSnapshot()
        {
            // Every field except Id goes into the nested Info snapshot, and CreateFrom reads them
            // back from that same place, so the two must stay in step.
            return new RegistrationSnapshot()
            {
                Id = this.id,

                Info = new RegistrationInfoSnapshot()
                {
                    Key = this.key,
                    UsedCount = this.usedCount,
                    ExpirationDate = this.expirationDate,
                    CurrentDate = this.currentDate,
                    Expired = this.expired,
                    NeedsUpdate = this.needsUpdate,
                    IsRegistered = this.isRegistered,
                    KeyType = this.keyType,
                    Status = this.status
                }
            };
        }

        public static class Factory
        {
            /// <summary>
            /// Parameter order follows the private constructor. Neighbouring parameters share types
            /// (two DateTime, three bool), so passing them in the wrong order still compiles and
            /// stores the values under the wrong fields.
            /// </summary>
            public static Registration Create(EntityId Id,                                              
                                              string key,
                                              int usedCount,
                                              DateTime expirationDate,
                                              DateTime currentDate,
                                              bool expired,
                                              bool needsUpdate,
                                              bool isRegistered,
                                              string keyType,
                                              byte status )
            {
                var entity = new Registration(Id,
                                              key,
                                              usedCount,
                                              expirationDate,
                                              currentDate,
                                              expired,
                                              needsUpdate,
                                              isRegistered,
                                              keyType,
                                              status);

                return entity;
            }
            public static Registration CreateFrom(RegistrationSnapshot snapshot)
            {
                // Only the snapshot is null-checked; every other value is read from snapshot.Info,
                // so Info must be set.
                if (snapshot == null) { throw new ArgumentNullException(nameof(snapshot)); }
 
                return new Registration(snapshot.Id,
                                     snapshot.Info.Key,
                                     snapshot.Info.UsedCount,
                                     snapshot.Info.ExpirationDate,
                                     snapshot.Info.CurrentDate,
                                     snapshot.Info.Expired,
                                     snapshot.Info.NeedsUpdate,
                                     snapshot.Info.IsRegistered,
                                     snapshot.Info.KeyType,
                                     snapshot.Info.Status);
            }
        }
    }
}
