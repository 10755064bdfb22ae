/*
 * A GuidRelocator that also carries three nested GuidRelocators: Tasks, Aliases and Trips. The
 * constructor creates each of them empty, and their private setters keep them fixed after that.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class PBSRelocator : GuidRelocator
	{
		public PBSRelocator()
		{
			Tasks = new GuidRelocator();
			Aliases = new GuidRelocator();
			Trips = new GuidRelocator();
		}

		public GuidRelocator Tasks
		{
			get; private set;
		} 

		public GuidRelocator Aliases
		{
			get; private set;
		}

		public GuidRelocator Trips
		{
			get; private set;
		}
	}
}
