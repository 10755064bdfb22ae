/*
 * Base for field names that adds a ban on a few reserved names on top of the NameValue rules.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public abstract class LocalFieldName<T> : NameValue<T> where T : LocalFieldName<T>
    {
        private static readonly string[] invalidNames = { "Description", "Start Date", "End Date" };

        public LocalFieldName(string value) : base(value) { }

        /// <summary>
        /// The base checks run first, so null, empty or too-long input fails with those errors
        /// before the reserved-name lookup. The lookup sees the value after PreProcess has trimmed
        /// it.
        /// </summary>
        protected override void Validate(string value)
        {
            base.Validate(value);

            var spec = CommonPropertySpecifications.GetStringValueIsContainedWithinArray(invalidNames);

            if (spec.IsSatisfiedBy(value))
            {
                throw new System.ArgumentException($"The value '{value}' is invalid.");
            }
        }
    }
}
