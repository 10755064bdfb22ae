/*
 * Derives an upper-case key from a SpecialFieldValueName: PreProcess trims and upper-cases the
 * name's text. The result is checked again with the null-or-empty, max-length and parentheses
 * rules; the invalid-character check is left out.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class SpecialFieldValueKeyName : NameValue<SpecialFieldValueKeyName>
    {
        /// <summary>
        /// The base constructor, with PreProcess and Validate, runs before this body, so a null
        /// name reaches Validate as a null value before the null check here.
        /// </summary>
        public SpecialFieldValueKeyName(SpecialFieldValueName name)
            : base(name?.Value)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
        }

        protected override byte GetMaxLength()
        {
            return 255;
        }

        public override string PreProcess(string value)
        {
            return base.PreProcess(value)?.ToUpper();
        }

        protected override void Validate(string value)
        {
            var maxLength = GetMaxLength();

            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
                throw new ArgumentNullException("Text value can not be null or empty.");

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(maxLength).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Text value is too long. (Max. Length: {maxLength}).");

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Text value can not be within parentesis.");
        }

        /// <summary>
        /// Lets a SpecialFieldValueName be passed wherever a key is expected; the conversion runs
        /// the full key construction.
        /// </summary>
        public static implicit operator SpecialFieldValueKeyName(SpecialFieldValueName value)
        {
            return new SpecialFieldValueKeyName(value);
        }
    }
}
