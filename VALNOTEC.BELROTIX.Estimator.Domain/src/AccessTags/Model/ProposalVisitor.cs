/*
 * Applies a tag update aimed at the proposal itself: the proposal is processed, along with each
 * tagged PBS node and task beneath it. A MasterTagStack of tagged ancestors supplies each node's
 * master; entries are pushed in Enter or Visit and popped in Leave. Proposals, templates and tasks
 * get their own user-tag validator and are never cleared for matching their master. If the update
 * leaves the proposal with no tags, it is marked deleted, and Skip then stops any node visited
 * afterwards.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class ProposalVisitor : TaggableVisitor   
    {
        private MasterTagStack masters;
        private static readonly TagValidator ProposalValidator = new ProposalUserTagValidator();

        public ProposalVisitor(UpdateInfo info, IEditContext editContext) : base(info, editContext)
        {
            masters = new MasterTagStack();
        }

        /// <summary>
        /// Visit on the proposal throws unless it is Info.Component, so this check turns true once
        /// the proposal has been emptied and marked deleted. Untagged nodes are skipped and stay
        /// untagged.
        /// </summary>
        private bool Skip(Node node)
        {
            return IsDeleted(Info.Component) || !node.Component.Tags.Any();
        }

        /// <summary>
        /// When the node is on top of the stack, as after Enter, this returns the entry below it.
        /// For the lone proposal it returns the proposal itself, because Push on an empty stack
        /// records the node as its own previous.
        /// </summary>
        protected override Node GetMasterOf(Node node)
        {
            return masters.GetMasterOf(node);
        }

        protected override TagValidator GetValidator(Node node)
        {
            if(node.Component.Type == ComponentType.Proposal || node.Component.Type == ComponentType.ProposalTemplate || node.Component.Type == ComponentType.Task)
            {
                return ProposalValidator;
            }

            return base.GetValidator(node);
        }

        public override void Enter(ProposalNode proposal)
        {
            masters.Push(proposal);
        }

        /// <summary>
        /// Process reports whether the tags changed. Only then is the proposal marked: as updated
        /// if tags remain, or as deleted if none do.
        /// </summary>
        public override void Visit(ProposalNode proposal)
        {
            if (proposal.Component != Info.Component)
            {
                throw new InvalidOperationException();
            }

            if (Process(proposal, Info.Add, Info.Remove))
            {
                if (proposal.Component.Tags.Any())
                {
                    MarkUpdated(proposal);
                }
                else
                {
                    MarkDeleted(proposal);
                }
            }
            // a proposal can't be equal to its master
        }

        public override void Leave(ProposalNode proposal)
        {
            masters.Pop();
        }

        protected override bool HasSameTagsAsMaster(Node node)
        {
            // proposal and tasks don't depend on their masters to exist
            if(node.Component.Type == ComponentType.Proposal || node.Component.Type == ComponentType.ProposalTemplate || node.Component.Type == ComponentType.Task)
            {
                // Without this, the proposal would always match itself as master, and Process
                // would clear its tags.
                return false;
            }

            return base.HasSameTagsAsMaster(node);
        }

        public override void Enter(PBSNode pbs)
        {
            if (pbs.Component.Tags.Any())
            {
                masters.Push(pbs);
            }
        }

        public override void Visit(PBSNode pbs)
        {
            if(Skip(pbs))
            {
                return;
            }

            // If the node had tags, it is on top of the stack while Process runs, so it is
            // validated against the ancestor below it.
            bool updated = Process(pbs, Info.Add, Info.Remove);

            // The node stays pushed with its new tags; if it was pushed in Enter but is now
            // empty, it is popped so children do not compare against it.
            if (pbs.Component.Tags.Any())
            {
                if (masters.Peek().Component != pbs.Component)
                {
                    masters.Push(pbs);
                }
            }
            else if (masters.Peek().Component == pbs.Component)
            {
                masters.Pop();
            }

            if(updated)
            {
                MarkUpdated(pbs);
            }
        }

        /// <summary>
        /// After Visit has popped a node that became empty, the top is its ancestor, and this
        /// component check keeps Leave from popping that ancestor too.
        /// </summary>
        public override void Leave(PBSNode pbs)
        {
            if(pbs.Component == masters.Peek().Component)
            {
                masters.Pop();
            }
        }

        public override void Visit(TaskNode task)
        {
            if(Skip(task))
            {
                return;
            }

            if (Process(task, Info.Add, Info.Remove))
            {
                MarkUpdated(task);
            }
        }

        /// <summary>
        /// Applied to every proposal, template and task node, not only the target. Unlike
        /// UserTagValidator, it never falls back to the master's tags.
        /// </summary>
        private sealed class ProposalUserTagValidator : TagValidator
        {
            public override void ValidateCore(ValidationRequest request)
            {
                // the used tags in an operation should always contain all the tags wanted to be added
                if(request.UserTags.Intersect(request.Info.Add).Any())
                {
                    return;
                }

                // Validation runs before Process changes anything, so this is the node's current
                // tags minus the removals, without the additions.
                var superset = request.Node.Component.Tags.Select(t => t.Tag).Except(request.Info.Remove).ToArray();
                
                // Example: tags {A}, remove {A}, add nothing leaves an empty set and passes. Tags
                // {A,B}, user tags {B}, remove {B} leaves {A} and throws below.
                if(!superset.Any() && !request.Info.Add.Any())
                {
                    // we are only removing so no need to validate USER TAGS
                    return;
                }

                // at this point the superset must contains some user tag
                if(!request.UserTags.Intersect(superset).Any())
                {
                    throw new AssignNotSupportedByUserTagsException();
                }
            }
        }
    }
}
