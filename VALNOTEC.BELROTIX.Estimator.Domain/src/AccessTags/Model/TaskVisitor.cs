/*
 * Applies one tag update to the matching task during a tree walk. Enter pushes the proposal and
 * each tagged PBS onto a stack, and Leave pops a PBS found on top, so GetMasterOf returns the
 * nearest tagged ancestor. Visit hands the update's add and remove sets to Process and marks the
 * task updated on a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class TaskVisitor:TaskBaseVisitor
    {
        private MasterTagStack masters = new MasterTagStack();

        public TaskVisitor(UpdateInfo update, IEditContext editContext) : base(update, editContext)
        {
        }

        protected override Node GetMasterOf(Node node)
        {
            return masters.Peek();
        }

        public override void Enter(ProposalNode proposal)
        {
            if (!proposal.Component.Tags.Any())
            {
                throw new InvalidOperationException();
            }

            masters.Push(proposal);
        }

        public override void Enter(PBSNode pbs)
        {
            if (pbs.Component.Tags.Any())
            {
                masters.Push(pbs);
            }
        }

        public override void Leave(PBSNode pbs)
        {
            // Untagged PBS nodes were never pushed, so pop only when this node's component is on
            // top.
            if (pbs.Component == masters.Peek().Component)
            {
                masters.Pop();
            }
        }

        public override void Visit(TaskNode task)
        {
            if (task.Component!=Info.Component)
            {
                return;
            }

            if(Process(task,Info.Add,Info.Remove))
            {
                MarkUpdated(task);
            }
        }
    }
}
