/*
 * True for any negative int; zero gives false.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class ValueIsLessZeroSpecification : CompositePropertySpecification<int>
	{
		public override bool IsSatisfiedBy(int value) => value < 0;
	}
}
