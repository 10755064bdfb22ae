/*
 * Tests a string for membership in a fixed array, ignoring case.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;
	using System.Linq;

	public class StringValueIsContainedWithinArray : CompositePropertySpecification<string>
    {
        private string[] array;

        public StringValueIsContainedWithinArray(string[] array)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));

            // Keeps the caller's array, so later changes to it change the result.
            this.array = array;
        }

        /// <summary>
        /// Uses ordinal, case-insensitive matching: "abc" matches "ABC"; a null value matches a
        /// null element.
        /// </summary>
        public override bool IsSatisfiedBy(string value) => this.array.Contains(value, StringComparer.OrdinalIgnoreCase);
    }
}
