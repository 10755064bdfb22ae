/*
 * Base for tagging visitors whose Visit on proposal and PBS nodes does nothing, so only a derived
 * visitor's other Visit overrides, such as for tasks, do work.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class TaskBaseVisitor : TaggableVisitor
    {
        public TaskBaseVisitor(UpdateInfo update, IEditContext editContext) : base(update, editContext)
        {

        }

        public override void Visit(ProposalNode proposal)
        {
        }

        public override void Visit(PBSNode pbs)
        {

        }
    }
}
