using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public abstract class TextValue<T> : ValueObject<T> where T : TextValue<T>
    {
        /// <summary>
        /// Get the max length allowed
        /// </summary>
        /// <returns></returns>
        protected abstract int GetMaxLength();

        /// <summary>
        /// Get an <see cref="TextValue{T}"/>
        /// </summary>
        /// <param name="value">Content of the value</param>
        public TextValue(string value)
        {
            Validate(value);

            Value = value;
        }

        /// <summary>
        /// Content of the value
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Validate the given value
        /// </summary>
        /// <param name="value">Content of the value</param>
        protected virtual void Validate(string value)
        {
            int maxLength = GetMaxLength();
            if (CommonPropertySpecifications.GetTextHasReachedMaxLengthSpecification(maxLength).IsSatisfiedBy(value))
            {
                throw new ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {maxLength}).");
            }
        }

        protected sealed override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
