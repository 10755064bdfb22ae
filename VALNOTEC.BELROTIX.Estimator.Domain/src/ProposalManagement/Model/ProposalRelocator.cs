/*
 * Top-level GuidRelocator for a proposal, holding one nested relocator per area: source data, the
 * PBS, and two CustomFieldRelocators for local fields and task fields. The constructor creates all
 * of them empty.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class ProposalRelocator : GuidRelocator
	{
		public ProposalRelocator()
		{
			SourceData = new SourceDataRelocator();
			PBS = new PBSRelocator();
			LocalFields = new CustomFieldRelocator();
			TaskFields = new CustomFieldRelocator();
		}

		public SourceDataRelocator SourceData
		{
			get; private set;
		}

		public PBSRelocator PBS
		{
			get; private set;
		}

		public CustomFieldRelocator LocalFields
		{
			get; private set;
		} 

		public CustomFieldRelocator TaskFields
		{
			get; private set;
		} 
	}
}
