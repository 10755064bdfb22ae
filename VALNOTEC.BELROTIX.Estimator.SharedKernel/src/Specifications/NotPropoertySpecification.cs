/*
 * Inverts the result of one wrapped specification.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public class NotPropoertySpecification<T> : CompositePropertySpecification<T>
	{
		private IPropertySpecification<T> specification;

		public NotPropoertySpecification(IPropertySpecification<T> specification)
		{
			this.specification = specification;
		}

		/// <summary>
		/// A null wrapped spec causes a NullReferenceException here, not at construction.
		/// </summary>
		public override bool IsSatisfiedBy(T value) => !specification.IsSatisfiedBy(value);
	}
}
