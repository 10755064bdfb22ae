/*
 * Extends the funding form info with manager contacts, the proposal description, reporting
 * requirements and a milestone list of start and completion text pairs.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProposalFWPFormInfoDataBuffer : FWPFormInfoDataBuffer
	{
		#region Fields

		internal string HeadquartersProgramManagerName;
		internal string HeadquartersProgramManagerPhoneNumber;
		internal string ContractorWorkProposalManagerName;
		internal string ContractorWorkProposalManagerPhoneNumber;
		internal string ProposalDescription;
		internal string ReportingRequirements;
		internal (string Start, string Completion)[] Milestones;

		#endregion

		#region Constructor

		internal ProposalFWPFormInfoDataBuffer()
		{
		}

		#endregion

		#region Methods

		internal override void Initialize(General.BusinessObject owner)
		{
			base.Initialize(owner);

			// Milestones is created at Initialize with 20 as its size argument.
			ArrayHelper.Initialize(out Milestones, 20);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Gives the clone its own milestone array.
			Milestones = CloneHelper.CloneArray(Milestones);
		}

		#endregion
	}
}
