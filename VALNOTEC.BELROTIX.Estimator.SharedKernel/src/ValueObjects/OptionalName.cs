/*
 * A name that may be absent: PreProcess turns null or empty input into a stored null. Present text
 * must pass the max-length, invalid-character and parentheses checks, but not the null-or-empty
 * check.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class OptionalName : NameValue<OptionalName>
    {
        public OptionalName(string value) : base(value) { }

        public bool HasValue => Value != null;

        protected override byte GetMaxLength()
        {
            return 255;
        }

        /// <summary>
        /// Reports 0 instead of reading Length from a null Value.
        /// </summary>
        public override byte GetLength()
        {
            return HasValue ? base.GetLength() : (byte)0;
        }

        /// <summary>
        /// Replaces the base trimming entirely, so whitespace is kept as given and only null or
        /// empty becomes null. A string of spaces stays non-null.
        /// </summary>
        public override string PreProcess(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Re-implements the base checks without the null-or-empty one, so the null produced by
        /// PreProcess can be stored.
        /// </summary>
        protected override void Validate(string value)
        {
            var maxLength = GetMaxLength();

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(maxLength).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {maxLength}).");

            if (CommonPropertySpecifications.GetTextHasInvalidCharactersSpecification().IsSatisfiedBy(value))
                throw new ArgumentException(message: "Text value can not contains '' characters.");

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
                throw new ArgumentException(message: "Text value can not be within parentesis.");
        }

        public static implicit operator OptionalName(string value)
        {
            return new OptionalName(value);
        }
    }
}
