/*
 * Applies a tag update to one target PBS component and to the tagged PBS nodes and tasks beneath
 * it, leaving the rest of the tree unchanged. A MasterTagStack holds the nearest tagged ancestors,
 * and GetMasterOf hands one of them to the base Process for validation and for the master
 * comparison. The isProcessingTarget flag is set when the target is visited and cleared when it is
 * left, so only nodes visited between those two calls are updated.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    /// <summary>
    /// This visitor aims to manipulate the PBS of a proposal, it updates the tags of the target node
    /// and of its tagged descendants
    /// </summary>
    public sealed class PBSVisitor : PBSBaseVisitor
    {
        private MasterTagStack masters;
        private bool isProcessingTarget; // be able to check if we are processing a child of the component

        public PBSVisitor(UpdateInfo info, IEditContext editContext) : base(info, editContext)
        {
            masters = new MasterTagStack();
        }

        protected override Node GetMasterOf(Node node)
        {
            return masters.GetMasterOf(node);
        }

        public override void Enter(ProposalNode proposal)
        {
            if (!proposal.Component.Tags.Any())
            {
                throw new InvalidOperationException();
            }

            masters.Push(proposal);
        }

        /// <summary>
        /// The target and nodes inside it are not pushed here. Visit pushes them after Process, so
        /// their children compare against the updated tags.
        /// </summary>
        public override void Enter(PBSNode pbs)
        {
            if (pbs.Component == Info.Component || isProcessingTarget) 
            {
                return;
            }

            if (pbs.Component.Tags.Any())
            {
                masters.Push(pbs);
            }
        }

        /// <summary>
        /// Nothing is processed before the target is reached. Inside it, only nodes that already
        /// carry tags are processed, so untagged ones stay untagged. Pushing an entry already on
        /// the stack is ignored by MasterTagStack.
        /// </summary>
        public override void Visit(PBSNode pbs)
        {
            bool updated = false;
            if (pbs.Component == Info.Component)
            {
                isProcessingTarget = true;
                updated = Process(pbs, Info.Add, Info.Remove);
                if (pbs.Component.Tags.Any())
                {
                    masters.Push(pbs);
                }
            }
            else if (isProcessingTarget && pbs.Component.Tags.Any())
            {
                updated = Process(pbs, Info.Add, Info.Remove);
                if (pbs.Component.Tags.Any())
                {
                    masters.Push(pbs);
                }
            }

            if (updated)
            {
                MarkUpdated(pbs);
            }
        }

        /// <summary>
        /// Only tagged nodes were pushed, so the stack is popped only when its top belongs to this
        /// node.
        /// </summary>
        public override void Leave(PBSNode pbs)
        {
            if (pbs.Component == masters.Peek().Component)
            {
                masters.Pop();
            }

            if (pbs.Component == Info.Component)
            {
                isProcessingTarget = false;
            }
        }

        public override void Visit(TaskNode task)
        {
            if (!isProcessingTarget || !task.Component.Tags.Any())
            {
                return;
            }

            if (Process(task, Info.Add, Info.Remove))
            {
                MarkUpdated(task);
            }
        }
    }
}
