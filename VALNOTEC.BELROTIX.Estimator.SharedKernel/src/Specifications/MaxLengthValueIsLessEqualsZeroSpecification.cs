/*
 * True for zero or any negative int.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class MaxLengthValueIsLessEqualsZeroSpecification : CompositePropertySpecification<int>
	{
		public override bool IsSatisfiedBy(int value) => value <= 0;
	}
}
