/*
 * Flags names that are longer than a byte-sized limit.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public class NameHasReachedMaxLengthSpecification : CompositePropertySpecification<string>
	{
		private byte maxLength;

		public NameHasReachedMaxLengthSpecification(byte maxLength)
		{
			this.maxLength = maxLength;
		}

		public override bool IsSatisfiedBy(string value)
		{
			// Null, empty or whitespace-only text never counts as too long.
			if (String.IsNullOrWhiteSpace(value))
				return false;

			// The test is strictly greater: with max 10, ten characters give false and eleven give
			// true.
			return (value.Length > this.maxLength);
		}
	}
}
