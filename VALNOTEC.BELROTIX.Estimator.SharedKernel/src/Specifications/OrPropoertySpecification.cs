/*
 * Combines two specifications with a logical OR.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class OrPropoertySpecification<T> : CompositePropertySpecification<T>
	{
		private IPropertySpecification<T> first;
		private IPropertySpecification<T> second;

		public OrPropoertySpecification(IPropertySpecification<T> first, IPropertySpecification<T> second)
		{
			this.first = first;
			this.second = second;
		}

		/// <summary>
		/// Short-circuits: when first passes, second is never evaluated.
		/// </summary>
		public override bool IsSatisfiedBy(T value) => (first.IsSatisfiedBy(value) || second.IsSatisfiedBy(value));
	}
}
