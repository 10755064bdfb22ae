/*
 * Flags text that contains a disallowed character.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public class TextHasInvalidCharactersSpecification : CompositePropertySpecification<string>
    {
        /// <summary>
        /// The backslash is the only disallowed character.
        /// </summary>
        private static readonly char[] InvalidChars = new[] { '\\' };

        public override bool IsSatisfiedBy(string value)
        {
            // Null or whitespace-only text is never flagged.
            if (String.IsNullOrWhiteSpace(value))
                return false;

            return (value.IndexOfAny(InvalidChars) >= 0);
        }
    }
}
