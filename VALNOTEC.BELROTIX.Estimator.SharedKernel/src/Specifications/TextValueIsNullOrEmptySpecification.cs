/*
 * Treats null, empty and whitespace-only text as empty.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public class TextValueIsNullOrEmptySpecification : CompositePropertySpecification<string>
	{
        public override bool IsSatisfiedBy(string value) => String.IsNullOrWhiteSpace(value);
    }
}
