/*
 * Base for byte-sized length limits. Each subclass supplies its upper bound through GetLimit, and
 * the constructor checks the byte against zero and against that bound before storing it. The byte
 * is the only value component and is also the string form.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public abstract class MaxLength<T> : ValueObject<T> where T : MaxLength<T>
    {
        protected abstract byte GetLimit();

        public MaxLength(byte value)
        {
            Validate(value);
            Value = value;
        }

        public byte Value { get; private set; }

        /// <summary>
        /// GetLimit is called from the base constructor, before the subclass constructor body runs,
        /// so an override must not depend on fields that body sets. The zero check runs before the
        /// limit check.
        /// </summary>
        protected virtual void Validate(byte value)
        {
            byte maxLimit = GetLimit();

            if (CommonPropertySpecifications.GetMaxLengthValueIsLessEqualsZeroSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Length value must be greater than zero.");

            if (CommonPropertySpecifications.GetMaxLengthValueExceededSpecification(maxLimit).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Length value cannot be greater than {maxLimit.ToString()}.");

        }

        protected sealed override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Value };
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
