/*
 * Tests that an int lies within an inclusive range.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class ValueIsWithinValidRangeSpecification : CompositePropertySpecification<int>
	{
        private int minimumLimit;
		private int maximumLimit;

		public ValueIsWithinValidRangeSpecification(int minimumLimit, int maximumLimit)
		{
            this.minimumLimit = minimumLimit;
			this.maximumLimit = maximumLimit;
        }

		/// <summary>
		/// With 0 and 100, the values 0 and 100 pass and -1 fails; if min is above max, nothing
		/// passes.
		/// </summary>
		public override bool IsSatisfiedBy(int value) => ((value >= this.minimumLimit) && (value <= this.maximumLimit));
	}
}
