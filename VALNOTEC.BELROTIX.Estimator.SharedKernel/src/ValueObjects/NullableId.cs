/*
 * An optional EntityId: the shared Null instance holds no id, while both Create overloads wrap a
 * real, validated one. When there is no id, Value falls back to Guid.Empty and Nullable to null,
 * so callers can pick either form.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class NullableId : ValueObject<NullableId>
    {
        public static readonly NullableId Null = new NullableId();

        private EntityId id;
        
        private NullableId()
        {
            id = null;
        }

        private NullableId(EntityId id)
        {
            // A null id here throws; an absent id is represented only by the Null field.
            this.id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public bool IsNull => id == null;

        public Guid Value => IsNull ? Guid.Empty : id.Value;
        public Guid? Nullable => IsNull ? (Guid?)null : id.Value;

        /// <summary>
        /// For the Null instance the single component is null.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { id };
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        #region Factory

        public static NullableId Create(EntityId id)
        {
            return new NullableId(id);
        }

        public static NullableId Create(Guid id)
        {
            return new NullableId(new EntityId(id));
        }

        #endregion
    }
}
