/*
 * Immutable resource field value: a required definition id, a required value id and a conflict
 * flag, convertible to ResourceIdentitySnapshot.ResourceFieldSnapshot. Through IBaseInfo it
 * exposes the value id as its Id, so it can be handled by id and conflict flag like the BaseInfo
 * types.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceFieldInfo : ValueObject<ResourceFieldInfo>, IBaseInfo
    {
        #region Constructors

        private ResourceFieldInfo(EntityId definition, EntityId value, bool conflicted)
        {
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            Value = value ?? throw new ArgumentNullException(nameof(value));
            Conflicted = conflicted;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Explicit implementation built from Value on each access; Definition plays no part in
        /// this id, and since the constructor rejects a null Value it is always built from a real
        /// EntityId.
        /// </summary>
        NullableId IBaseInfo.Id => NullableId.Create(Value);

        public EntityId Definition { get; private set; }

        public EntityId Value { get; private set; }

        public bool Conflicted { get; private set; }

        #endregion

        #region Comparison

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Definition, Value, Conflicted };
        }

        #endregion

        #region Interface methods

        public ResourceIdentitySnapshot.ResourceFieldSnapshot GetSnapshot()
        {
            // Both ids are unwrapped to their raw values; this type has no CreateFrom, so it only
            // writes this snapshot.
            return new ResourceIdentitySnapshot.ResourceFieldSnapshot
            {
                Definition = Definition.Value,
                Value = Value.Value,
                Conflicted = Conflicted
            };
        }

        #endregion

        #region Factory Methods

        public static ResourceFieldInfo Create(EntityId definition, EntityId value, bool conflicted = false)
        {
            return new ResourceFieldInfo(definition, value, conflicted);
        }

        #endregion
    }
}
