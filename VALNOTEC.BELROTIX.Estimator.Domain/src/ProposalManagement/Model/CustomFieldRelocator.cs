/*
 * Extends GuidRelocator with one more nested GuidRelocator, Values, which the constructor creates
 * empty.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class CustomFieldRelocator : GuidRelocator
	{
		public CustomFieldRelocator()
		{
			Values = new GuidRelocator();
		}

		public GuidRelocator Values
		{
			get;
			set;
		}
	}
}
