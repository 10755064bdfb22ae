/*
 * Tests whether text is wrapped in round brackets.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public class TextIsContainedWithinParentesisSpecification : CompositePropertySpecification<string>
	{
		public override bool IsSatisfiedBy(string value)
		{
			if (String.IsNullOrWhiteSpace(value))
				return false;

			// At least three characters are needed, so "()" is false and "(a)" is true; no
			// trimming is done.
			return ((value.Length > 2) && (value[0] == '(') && (value[value.Length - 1] == ')'));
		}
	}
}
