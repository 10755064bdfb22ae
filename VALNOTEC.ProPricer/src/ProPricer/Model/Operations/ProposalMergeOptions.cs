/*
 * Settings for a proposal merge. Actuals default to being skipped, and the merge entry point fills
 * in a null Controller with the default.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public sealed class ProposalMergeOptions
	{
		public ActualsMergeOption ActualsMergeOption = ActualsMergeOption.Skip;
		public TaskMergeOption TaskMergeOption;
		public ProductMergeOption ProductMergeOption;
		public bool SubtractiveMerge;
		public ProposalMergeController Controller;
	}
}
