/*
 * A predicate over values of T that can be combined with other specifications through And, Or and
 * Not.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
    public interface IPropertySpecification<T>
    {
        bool IsSatisfiedBy(T value);

        IPropertySpecification<T> And(IPropertySpecification<T> other);

        IPropertySpecification<T> Or(IPropertySpecification<T> other);

        IPropertySpecification<T> Not();
    }
}
