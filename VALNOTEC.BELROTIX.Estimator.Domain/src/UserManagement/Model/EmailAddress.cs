/*
 * Email value object whose constructor rejects empty, over-long or badly formatted text, so every
 * instance holds a checked address. Equality rests on the single Value string, and an implicit
 * conversion lets plain strings become addresses with the same validation.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using static VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications.CommonPropertySpecifications;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public sealed class EmailAddress : ValueObject<EmailAddress>
    {
        /// <summary>
        /// The length limit comes from StandardMaxLength.MaxValue, not from a literal.
        /// </summary>
        private static readonly byte MAX_LENGTH_255 = StandardMaxLength.MaxValue;

        public EmailAddress(string value)
        {

            this.Validate(value);

            this.Value = value;
        }


        public string Value { get;private set; }

        /// <summary>
        /// The checks run in order: empty text, then length, then format. An empty string therefore
        /// throws ArgumentNullException before the format check is reached.
        /// </summary>
        private void Validate(string value)
        {

            if (GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
            {

                throw new ArgumentNullException(String.Format("{0} can not be null.", "Name"));

            }

            if (GetNameHasReachedMaxLengthSpecification(MAX_LENGTH_255).IsSatisfiedBy(value))
            {

                throw new ArgumentOutOfRangeException(String.Format("{0} is too long" + " (Max. Length: {1}).", "Name", MAX_LENGTH_255));

            }

            if (GetValidEmailFormatSpecification().Not().IsSatisfiedBy(value))
            {

                throw new ArgumentException(String.Format("Invalid email address"));

            }
        }

        /// <summary>
        /// Value is the only attribute supplied for value-object comparison, so two instances with
        /// the same text compare equal.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {

            return new List<object> { Value };

        }

        /// <summary>
        /// Every string assigned where an EmailAddress is expected runs the full validation and can
        /// throw; User.Factory.CreateFrom relies on this for stored emails.
        /// </summary>
        public static implicit operator EmailAddress(string value)
        {

            return new EmailAddress(value);

        }

    }
}
