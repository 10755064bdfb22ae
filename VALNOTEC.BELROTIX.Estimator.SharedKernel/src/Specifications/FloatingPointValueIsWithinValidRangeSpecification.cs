/*
 * Tests that a double lies within an inclusive range.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class FloatingPointValueIsWithinValidRangeSpecification : CompositePropertySpecification<double>
	{
		private double minimumLimit;
		private double maximumLimit;

		public FloatingPointValueIsWithinValidRangeSpecification(double minimumLimit, double maximumLimit)
		{
			this.minimumLimit = minimumLimit;
			this.maximumLimit = maximumLimit;
		}

		/// <summary>
		/// NaN fails both comparisons and is never satisfied; if min is above max, nothing passes.
		/// </summary>
		public override bool IsSatisfiedBy(double value) => ((value >= this.minimumLimit) && (value <= this.maximumLimit));
	}
}
