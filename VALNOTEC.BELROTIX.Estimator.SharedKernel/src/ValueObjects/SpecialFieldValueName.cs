/*
 * Special-field name text, trimmed by the inherited PreProcess and limited to 255, with implicit
 * conversions to and from string.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class SpecialFieldValueName : NameValue<SpecialFieldValueName>
    {
        public SpecialFieldValueName(string value) : base(value) { }

        protected override byte GetMaxLength()
        {
            return 255;
        }

        /// <summary>
        /// Replaces the base rules with a subset: null or empty, max length and parentheses are
        /// checked, but the invalid-character specification is not applied.
        /// </summary>
        protected override void Validate(string value)
        {
            var maxLength = GetMaxLength();

            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
                throw new System.ArgumentNullException("Text value can not be null or empty.");

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(maxLength).IsSatisfiedBy(value))
                throw new System.ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {maxLength}).");

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
                throw new System.ArgumentException("Text value can not be within parentesis.");
        }

        public static implicit operator string(SpecialFieldValueName value)
        {
            return value.Value;
        }

        /// <summary>
        /// Runs PreProcess and Validate, so an implicit conversion from a string can throw.
        /// </summary>
        public static implicit operator SpecialFieldValueName(string value)
        {
            return new SpecialFieldValueName(value);
        }
    }
}
