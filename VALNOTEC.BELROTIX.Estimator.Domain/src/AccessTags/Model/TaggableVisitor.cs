/*
 * Base for visitors that apply one UpdateInfo across a tree of nodes. Process is the shared step:
 * it snapshots the node's tags and runs a validator chain against the node and the master that the
 * subclass's GetMasterOf supplies. It then removes and adds tags, clears them when they equal the
 * master's, and reports whether anything changed. Subclasses record results in the IEditContext
 * through MarkUpdated and MarkDeleted, and IsUpdated and IsDeleted read them back by type and Id.
 * Enter and Leave hooks default to doing nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class TaggableVisitor : ITaggableVisitor
    {
        private UpdateInfo update;
        private IEditContext editContext;

        protected abstract Node GetMasterOf(Node node);

        protected UpdateInfo Info { get { return update; } }
        /// <summary>
        /// The chain runs CompatibleTagValidator, then EmptyTagValidator, then UserTagValidator. It
        /// is built once in the static constructor and shared by every visitor, and any link that
        /// throws stops the rest.
        /// </summary>
        private static readonly TagValidator Default;

        static TaggableVisitor()
        {
            Default = new CompatibleTagValidator();

            var emptyValidator = new EmptyTagValidator();
            Default.SetSuccessor(emptyValidator);
            emptyValidator.SetSuccessor(new UserTagValidator());
        }

        public TaggableVisitor(UpdateInfo update, IEditContext editContext)
        {
            if (update == null)
            {
                throw new ArgumentNullException(nameof(UpdateInfo));
            }

            if (editContext == null)
            {
                throw new ArgumentNullException(nameof(Object));
            }

            this.update = update;
            this.editContext = editContext;
        }

        /// <summary>
        /// Matches by Id among components of the same type, so a different instance with the same
        /// Id counts as marked.
        /// </summary>
        protected bool IsUpdated(TaggableComponent component)
        {
            return editContext.GetUpdated(component.Type).Any(a => a.Id == component.Id);
        }

        protected bool IsDeleted(TaggableComponent component)
        {
            return editContext.GetDeleted(component.Type).Any(a => a.Id == component.Id);
        }

        protected void MarkUpdated(Node taggable)
        {
            editContext.MarkUpdated(taggable.Component, taggable.Component.Type);
        }

        protected void MarkDeleted(Node taggable)
        {
            editContext.MarkDeleted(taggable.Component, taggable.Component.Type);
        }

        protected bool Process(Node node, IEnumerable<EntityId> add, IEnumerable<EntityId> remove)
        {
            // store the current tags for later comparison
            TagInfo[] current = node.Component.Tags.ToArray();

            // Validation happens before any change, so a validator that throws leaves the node's
            // tags untouched.
            ValidateOperation(node);

            // remove first
            foreach (var tag in remove)
            {
                node.Component.Remove(tag);
            }

            foreach (var tag in add)
            {
                node.Component.Add(tag);
            }

            // Tags equal to the master's are cleared so the node inherits them. For example,
            // master {A,B} and node {A} plus an added B give {A,B}, which is cleared to empty.
            if (node.Component.Tags.Any() && HasSameTagsAsMaster(node))
            {
                node.Component.Clear();
            }

            // Compares against the snapshot, so removing and re-adding a tag reports no change:
            // {A} with remove A and add A returns false.
            return !node.Component.HasSameTags(current);
        }

        protected virtual bool HasSameTagsAsMaster(Node node)
        {
            Node master = GetMasterOf(node);

            return node.Component.HasSameTags(master.Component.Tags);
        }

        private void ValidateOperation(Node node)
        {
            ValidationRequest request = new ValidationRequest(node, GetMasterOf(node), Info);

            GetValidator(node).Validate(request);
        }

        /// <summary>
        /// Subclasses override this to choose a validator per node; ProposalVisitor does so for
        /// proposals, templates and tasks.
        /// </summary>
        protected virtual TagValidator GetValidator(Node node)
        {
            return Default;
        }

        #region ITaggableVisitor
        public virtual void Enter(Node taggable)
        {
        }

        public virtual void Leave(Node taggable)
        {
        }

        public virtual void Enter(ProposalNode proposal)
        {
        }

        public virtual void Leave(ProposalNode proposal)
        {
        }

        public virtual void Enter(PBSNode pbs)
        {
        }

        public virtual void Leave(PBSNode pbs)
        {
        }

        public virtual void Enter(TaskNode task)
        {
        }

        public virtual void Leave(TaskNode task)
        {
        }

        public abstract void Visit(ProposalNode proposal);

        public abstract void Visit(PBSNode pbs);

        public abstract void Visit(TaskNode task);
        #endregion
    }
}
