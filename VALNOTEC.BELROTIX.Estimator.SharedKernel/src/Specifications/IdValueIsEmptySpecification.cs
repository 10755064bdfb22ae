/*
 * True only for Guid.Empty.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
    using System;

	public class IdValueIsEmptySpecification : CompositePropertySpecification<Guid>
	{
		public override bool IsSatisfiedBy(Guid value) => (value == Guid.Empty);
	}
}
