using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class StandardRestrictedName : ValueObject<StandardRestrictedName>
    {
        /// <summary>
        /// Get new <see cref="StandardRestrictedName"/> with a maximum length of restriction
        /// </summary>
        /// <param name="value">Value text contains</param>
        /// <param name="length">Maximum permited length</param>
        public StandardRestrictedName(string value, StandardMaxLength length)
        {
            Validate(value, length);

            Value = value;
            Length = (byte)length;
        }

        /// <summary>
        /// Contain the current text value
        /// </summary>
        public string Value { get; private set; }
        /// <summary>
        /// Maximum permited length
        /// </summary>
        public byte Length { get; private set; }

        /// <summary>
        /// Get a new <see cref="StandardRestrictedName"/> with a new value and the same max length
        /// </summary>
        /// <param name="newName">New value</param>
        /// <returns></returns>
        public StandardRestrictedName Rename(string newName) => new StandardRestrictedName(newName, (StandardMaxLength)Length);
        /// <summary>
        /// Get a new <see cref="StandardRestrictedName"/> with a new maximum length and the same value
        /// </summary>
        /// <param name="newLength">New maximum length</param>
        /// <returns></returns>
        public StandardRestrictedName Update(byte newLength) => new StandardRestrictedName(Value, (StandardMaxLength)newLength);

        /// <summary>
        /// Validate some rules before creating new <see cref="StandardRestrictedName"/>
        /// </summary>
        /// <param name="value">Text value contains</param>
        /// <param name="length">Maximum permited length</param>
        private void Validate(string value, StandardMaxLength length)
        {
            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
            {
                throw new ArgumentNullException("Text value can not be null or empty.");
            }

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification((byte)length).IsSatisfiedBy(value))
            {
                throw new ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {length.Value}).");
            }

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
            {
                throw new ArgumentException("Text value can not be within parentesis.");
            }
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
            yield return Length;
        }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
