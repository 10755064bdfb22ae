/*
 * Value object for a user's external login id. Its constructor rejects empty or over-long text,
 * and an implicit conversion from string runs the same checks. Equality rests on the Value string
 * alone.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using static VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications.CommonPropertySpecifications;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public sealed class UserExternalId : ValueObject<UserExternalId> {
        private static readonly byte MAX_LENGTH_255 = StandardMaxLength.MaxValue;

        public UserExternalId(string value) {
            this.Validate(value);
            this.Value = value;
        }

        public string Value { get; private set; }

        /// <summary>
        /// Empty text is checked before length, and there is no format rule, unlike EmailAddress.
        /// </summary>
        private void Validate(string value) {
            if(GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value)) {
                throw new ArgumentNullException(string.Format("{0} can not be null.", "External Id"));
            }
            

            if(GetNameHasReachedMaxLengthSpecification(MAX_LENGTH_255).IsSatisfiedBy(value)) {
                throw new ArgumentOutOfRangeException(string.Format("{0} is too long" + " (Max. Length: {1}).", "External Id", MAX_LENGTH_255));
            }
        }

        protected override IEnumerable<object> GetValueObjectAttributes() {
            return new List<object> { this.Value };
        }

        /// <summary>
        /// User.Factory.CreateFrom relies on this conversion, so a stored id that fails validation
        /// throws when a user is loaded.
        /// </summary>
        public static implicit operator UserExternalId(string value) {
            return new UserExternalId(value);
        }
    }
}
