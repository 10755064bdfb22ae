/*
 * Flags text longer than an int limit.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public class TextHasReachedMaxLengthSpecification : CompositePropertySpecification<string>
	{
		private int maxLength;

		public TextHasReachedMaxLengthSpecification(int maxLength)
		{
			this.maxLength = maxLength;
		}

		public override bool IsSatisfiedBy(string value)
		{
			// Blank text is never too long, even when the limit is negative.
			if (String.IsNullOrWhiteSpace(value))
				return false;

			return (value.Length > this.maxLength);
		}
	}
}
