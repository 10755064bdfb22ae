/*
 * Wraps a Guid identifier and rejects at construction any Guid that IdValueIsEmptySpecification
 * matches. Every way of creating one goes through that check: the constructor, NextId, Parse and
 * the implicit conversion from Guid. The implicit conversion back to Guid exposes the wrapped
 * value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class EntityId : ValueObject<EntityId>
    {
        public EntityId(Guid id)
        {
            Validate(id);
            Value = id;
        }

        public Guid Value { get; private set; }

        private void Validate(Guid id)
        {
            var spec = new IdValueIsEmptySpecification();

            if (spec.IsSatisfiedBy(id))
                throw new ArgumentException("Invalid id");
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Value };
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        #region Factory

        /// <summary>
        /// Takes a fresh value from IdGenerator and still passes it through the constructor's
        /// validation.
        /// </summary>
        public static EntityId NextId()
        {
            return new EntityId(IdGenerator.NextId());
        }

        #endregion

        #region Custom Implicit Conversion Operators

        public static implicit operator Guid(EntityId value)
        {
            return value.Value;
        }

        /// <summary>
        /// Runs the same validation as the constructor, so a silent conversion from a Guid can
        /// throw ArgumentException.
        /// </summary>
        public static implicit operator EntityId(Guid value)
        {
            return new EntityId(value);
        }

        #endregion

        /// <summary>
        /// Guid.Parse throws on text that is not a Guid before the id check is reached.
        /// </summary>
        public static EntityId Parse(string value)
        {
            var guid = Guid.Parse(value);
            return new EntityId(guid);
        }
    }
}
