/*
 * Value object pairing an optional user id with a required name, where a null id marks the user as
 * deleted.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class UserInfo : ValueObject<UserInfo>
    {
        /// <summary>
        /// The name-only form passes a null id, so the result reports IsDeleted as true.
        /// </summary>
        public UserInfo(StandardName name)
        : this(null, name) { }

        public UserInfo(EntityId id, StandardName name)
        {
            if (name == null) throw new ArgumentNullException("name");

            Id = id;
            Name = name;
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        public bool IsDeleted { get => Id == null; }

        /// <summary>
        /// Id and Name, a null id included, are the attributes this value object is compared by.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Id, Name };
        }
    }
}
