/*
 * Value object for a template name that can only be built from a valid string. Equality compares
 * the name alone. Validation runs before the name is assigned, so an invalid name throws and no
 * instance is created.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class TemplateName : ValueObject<TemplateName>
    {
        public TemplateName(string name)
        {
            ValidateName(name);
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Checks run in a fixed order, and the first one that matches throws. A null or empty
        /// value is rejected before any length or character check runs on it.
        /// </summary>
        private void ValidateName(string value)
        {
            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
            {
                throw new System.ArgumentNullException("Name can not be null.");
            }

            // The length rule uses a limit of 40; where exactly it applies is defined by the
            // shared specification.
            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(40).IsSatisfiedBy(value))
            {
                throw new System.ArgumentOutOfRangeException("Name is too long (Max. Length: 40).");
            }

            if (CommonPropertySpecifications.GetTextHasInvalidCharactersSpecification().IsSatisfiedBy(value))
            {
                throw new System.ArgumentException("Name can not have '' character");
            }

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
            {
                throw new System.ArgumentException("Name can not be contained whitin parentesis");
            }
        }

        /// <summary>
        /// Name is the only attribute, so two instances with the same name are equal.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Name;
        }
    }
}
