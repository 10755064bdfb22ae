/*
 * Base for short name strings: the constructor passes the input through PreProcess, then Validate,
 * and stores only what passes. Subclasses change behaviour by overriding those two steps and
 * GetMaxLength. Both hooks run inside the base constructor, before any subclass constructor body.
 * The default pipeline trims whitespace, then checks in order for null or empty text, the
 * max-length specification, invalid characters and text wrapped in parentheses.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public abstract class NameValue<T> : ValueObject<T> where T : NameValue<T>
    {
        protected abstract byte GetMaxLength();

        public NameValue(string value)
        {
            value = PreProcess(value);
            Validate(value);
            Value = value;
        }

        public string Value { get; private set; }

        public byte Length => GetLength();

        /// <summary>
        /// Null and empty pass through unchanged so that Validate can report them. Any other text
        /// is trimmed, so "  Cost " is stored as "Cost".
        /// </summary>
        public virtual string PreProcess(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return value.Trim();
        }

        /// <summary>
        /// Casts the string length to a byte, which holds the value while it stays within a limit
        /// of at most 255.
        /// </summary>
        public virtual byte GetLength()
        {
            return (byte)Value.Length;
        }

        protected virtual void Validate(string value)
        {
            byte maxLength = GetMaxLength();

            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
                throw new ArgumentNullException("Text value can not be null or empty.");

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(maxLength).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {maxLength}).");

            if (CommonPropertySpecifications.GetTextHasInvalidCharactersSpecification().IsSatisfiedBy(value))
                throw new ArgumentException(message: "Text value can not contains '\\' characters.");

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
                throw new ArgumentException(message: "Text value can not be within parentesis.");
        }

        protected sealed override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Value };
        }

        /// <summary>
        /// Value is null only in subclasses that allow it, such as OptionalName; in that case an
        /// empty string is returned.
        /// </summary>
        public override string ToString()
        {
            return this.Value?.ToString() ?? string.Empty;
        }
    }
}
