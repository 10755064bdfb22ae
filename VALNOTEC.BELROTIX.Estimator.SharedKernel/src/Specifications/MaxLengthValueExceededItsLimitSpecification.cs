/*
 * True when an int is strictly greater than the limit stored at construction.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class MaxLengthValueExceededItsLimitSpecification : CompositePropertySpecification<int>
	{
		private int limit;

		public MaxLengthValueExceededItsLimitSpecification(int limit)
		{
			this.limit = limit;
		}

		/// <summary>
		/// With limit 50, the value 50 gives false and 51 gives true.
		/// </summary>
		public override bool IsSatisfiedBy(int value) => value > limit;
	}
}
