/*
 * Cover-sheet info for a proposal; its default data is the exported content of the parent
 * workspace's report-default cover-sheet info.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ProposalCoverSheetInfo : CoverSheetInfo<Proposal, ProposalCoverSheetInfo>
	{
		internal ProposalCoverSheetInfo()
		{
		}

		protected override string GetDefaultData() => ParentWorkspace.ReportDefaults.CoverSheetInfo.ExportContent().Data;
	}
}
