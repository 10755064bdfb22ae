/*
 * Base for tagging visitors whose Visit on a proposal node does nothing; constructor arguments
 * pass straight to TaggableVisitor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class PBSBaseVisitor : TaggableVisitor
    {
        public PBSBaseVisitor(UpdateInfo info, IEditContext editContext) : base(info, editContext) { }

        public override void Visit(ProposalNode proposal)
        {
        }
    }
}
