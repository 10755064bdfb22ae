/*
 * Records who holds a lock, either as a user id with a name or, in embedded form, as a name with
 * no id. IsEmbeded is derived from whether the id is missing. The Set and Embed methods ignore the
 * current instance and return a new value built from the given user.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class LockUserInfo : ValueObject<LockUserInfo>
    {
        private LockUserInfo(
            EntityId user,
            StandardName name)
        {
            User = user;
            UserName = name;
        }

        private LockUserInfo(User user)
        {
            User = user.Id;
            UserName = user.Name;
        }

        private LockUserInfo(StandardName name)
        {
            // Leaves User null, which is what makes this instance embedded.
            UserName = name;
        }

        /// <summary>
        /// True whenever User is null, including values made through Factory.Create with a null id,
        /// not only those from CreateEmbeded.
        /// </summary>
        public bool IsEmbeded => User == null;
        public EntityId User { get; }
        public StandardName UserName { get; }

        public LockUserInfo Set(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return new LockUserInfo(user);
        }

        /// <summary>
        /// Keeps only the user's name and drops the id, so the result is always embedded.
        /// </summary>
        public LockUserInfo Embed(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return new LockUserInfo(user.Name);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[]
            {
                User,
                UserName,
                IsEmbeded
            };
        }

        public static class Factory
        {
            public static LockUserInfo Create(EntityId user, StandardName name) => new LockUserInfo(user, name);
            /// <summary>
            /// Unlike Set, this path has no null check, so a null user fails when the private
            /// constructor reads its Id.
            /// </summary>
            public static LockUserInfo Create(User user) => new LockUserInfo(user);
            public static LockUserInfo CreateEmbeded(StandardName userName) => new LockUserInfo(userName);
        }
    }
}
