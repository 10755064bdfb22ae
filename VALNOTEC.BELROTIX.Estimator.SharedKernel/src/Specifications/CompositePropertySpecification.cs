/*
 * Base for specifications that can be chained with And, Or and Not. Subclasses only implement
 * IsSatisfiedBy.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	public abstract class CompositePropertySpecification<T> : IPropertySpecification<T>
	{
		public abstract bool IsSatisfiedBy(T value);

		/// <summary>
		/// Wraps this spec and the other in a new spec; neither one is changed.
		/// </summary>
		public IPropertySpecification<T> And(IPropertySpecification<T> other) => new AndPropoertySpecification<T>(this, other);
		
		public IPropertySpecification<T> Or(IPropertySpecification<T> other) => new OrPropoertySpecification<T>(this, other);
		
		public IPropertySpecification<T> Not() => new NotPropoertySpecification<T>(this);
	}
}
