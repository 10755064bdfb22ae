/*
 * Combines two specifications with a logical AND.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class AndPropoertySpecification<T> : CompositePropertySpecification<T>
	{
		private IPropertySpecification<T> first;
		private IPropertySpecification<T> second;

		public AndPropoertySpecification(IPropertySpecification<T> first, IPropertySpecification<T> second)
		{
			this.first = first;
			this.second = second;
		}

		/// <summary>
		/// Short-circuits: when first fails, second is never evaluated.
		/// </summary>
		public override bool IsSatisfiedBy(T value) => (first.IsSatisfiedBy(value) && second.IsSatisfiedBy(value));
	}
}
