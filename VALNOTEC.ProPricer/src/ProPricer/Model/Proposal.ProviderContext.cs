/*
 * Groups a validity flag, a three-point estimate, the owning proposal and a resource-assignment
 * target into one private value type.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Proposal
	{
		private struct ProviderContext
		{
			public bool providerValid;


			public ThreePointEstimate provider;


			public Proposal owner;


			public IResourceAssignment target;
		}

	}
}
