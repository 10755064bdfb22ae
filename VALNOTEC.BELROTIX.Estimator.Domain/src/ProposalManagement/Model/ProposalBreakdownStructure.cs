/*
 * Aggregate for one element in a proposal's breakdown tree. Each element belongs to a proposal and
 * points to its parent by id, and a null parent means a root. Most mutators compare against the
 * current state first and return with no side effects when nothing changes. Otherwise they update
 * the field, record a domain event (except for description edits) and call RaiseOnChanged. The
 * nested Factory creates new elements with a created event, or rebuilds and imports them with no
 * event, and GetSnapshot writes the form that CreateFrom reads back.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ProposalBreakdownStructure : AggregateRoot, ITaggableSource
    {
        private EntityId proposal;
        /// <summary>
        /// Parent element id; null marks a root, which is what IsRoot tests.
        /// </summary>
        private EntityId parent;
        private ElementName name;
        private StandardText description;

        /// <summary>
        /// Parent may be null for a root, while proposal and name are required. SupportsEstimates
        /// starts true, and the factories overwrite it in object initializers that run after this
        /// body.
        /// </summary>
        private ProposalBreakdownStructure(EntityId id, EntityId parent, EntityId proposal, ElementName name) : base(id)
        {
            this.parent = parent;
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.name = name ?? throw new ArgumentNullException(nameof(name));

            SupportsEstimates = true;
        }

        public EntityId Parent => parent;

        public bool IsRoot => parent == null;

        public EntityId Proposal => proposal;

        public ElementName Name => name;

        public StandardText Description => description;

        public bool SupportsEstimates { get; private set; }

        /// <summary>
        /// Returns early when newName == name, so renaming to the same name records nothing.
        /// Otherwise the old name goes into the renamed event before the change notification.
        /// </summary>
        public void Rename(ElementName newName)
        {
            if (newName == null)
            {
                throw new ArgumentNullException(nameof(newName));
            }

            if (name == newName)
            {
                return;
            }

            var oldName = name;
            name = newName;
            Record(new ProposalBreakdownStructureRenamed(this, oldName));

            RaiseOnChanged();
        }

        /// <summary>
        /// Unlike the other mutators, a description change records no domain event and only raises
        /// the change notification; null is accepted and clears the description.
        /// </summary>
        public void Update(StandardText description)
        {
            if (this.description == description)
            {
                return;
            }

            this.description = description;
            RaiseOnChanged();
        }

        /// <summary>
        /// Only a move onto the element itself is skipped, so moving under the current parent still
        /// records a moved event. The event receives the parent element, while only its id is
        /// stored here.
        /// </summary>
        public void MoveTo(ProposalBreakdownStructure parent)
        {
            if (this == parent)
            {
                return;
            }

            this.parent = parent.Id;
            Record(new ProposalBreakdownStructureMoved(this, parent));

            RaiseOnChanged();
        }

        /// <summary>
        /// Keeps the old parent id so the event can report where the element came from; an element
        /// that is already a root is left untouched.
        /// </summary>
        public void MakeRoot()
        {
            if (IsRoot)
            {
                return;
            }

            var oldParent = parent;
            parent = null;
            Record(new ProposalBreakdownStructureMovedAsRoot(this, oldParent));

            RaiseOnChanged();
        }

        /// <summary>
        /// Setting the flag to its current value does nothing; a real change records an event and
        /// raises the change notification.
        /// </summary>
        public void UpdateSupportsEstimates(bool value)
        {
            if (SupportsEstimates == value)
            {
                return;
            }

            SupportsEstimates = value;
            Record(new ProposalBreakdownStructureSupportsEstimatesChanged(this));

            RaiseOnChanged();
        }

        /// <summary>
        /// Parent is set only for non-root elements, so a root's snapshot has no Parent value, and
        /// CreateFrom checks HasValue to turn that back into a null parent. Name and description
        /// are flattened to their Value, and a null description stays null.
        /// </summary>
        public ProposalBreakdownStructureSnapshot GetSnapshot()
        {
            var snapshot = new ProposalBreakdownStructureSnapshot
            {
                Id = Id
            };

            if (!IsRoot)
            {
                snapshot.Parent = Parent;
            }

            snapshot.Proposal = proposal;
            snapshot.Name = name.Value;
            snapshot.Description = description?.Value;
            snapshot.SupportsEstimates = SupportsEstimates;

            return snapshot;
        }

        /// <summary>
        /// Runs the optional synchronous onDelete callback first and then records the deleted event
        /// on the element; a null callback is skipped.
        /// </summary>
        public static void Delete(ProposalBreakdownStructure element, Action<ProposalBreakdownStructure> onDelete)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            onDelete?.Invoke(element);

            element.Record(new ProposalBreakdownStructureDeleted(element));
        }

        /// <summary>
        /// Exposes the aggregate Id explicitly through ITaggableSource.
        /// </summary>
        EntityId ITaggableSource.Id => Id;

        public static class Factory
        {
            /// <summary>
            /// Creates a root element with a null parent and records a created event; the
            /// constructor null-checks proposal and name.
            /// </summary>
            public static ProposalBreakdownStructure Create(EntityId id, EntityId proposal, ElementName name, bool supportsEstimates = true)
            {
                var element = new ProposalBreakdownStructure(id, null, proposal, name)
                {
                    SupportsEstimates = supportsEstimates
                };

                element.Record(new ProposalBreakdownStructureCreated(element));

                return element;
            }

            /// <summary>
            /// Same as Create, but the element is placed under the given parent id.
            /// </summary>
            public static ProposalBreakdownStructure CreateSub(EntityId id, EntityId parent, EntityId proposal
                , ElementName name, bool supportsEstimates = true)
            {
                var element = new ProposalBreakdownStructure(id, parent, proposal, name)
                {
                    SupportsEstimates = supportsEstimates
                };

                element.Record(new ProposalBreakdownStructureCreated(element));

                return element;
            }

            /// <summary>
            /// Rebuilds an element from a snapshot without recording events. The snapshot's name
            /// and description values are converted back into ElementName and StandardText, and a
            /// Parent without a value becomes a root.
            /// </summary>
            public static ProposalBreakdownStructure CreateFrom(ProposalBreakdownStructureSnapshot snapshot)
                => new ProposalBreakdownStructure(snapshot.Id, snapshot.Parent.HasValue ? (EntityId)snapshot.Parent.Value : null, snapshot.Proposal, snapshot.Name)
                {
                    description = snapshot.Description,
                    SupportsEstimates = snapshot.SupportsEstimates
                };

            /// <summary>
            /// Imports a root element without recording an event; SupportsEstimates is not set
            /// here, so it keeps the constructor's true.
            /// </summary>
            public static ProposalBreakdownStructure Import(EntityId id, EntityId proposal, ElementName name, StandardText description)
                => new ProposalBreakdownStructure(id, null, proposal, name)
                {
                    description = description
                };

            /// <summary>
            /// Like Import, but places the element under a parent, which is required here.
            /// </summary>
            public static ProposalBreakdownStructure ImportSub(EntityId id, EntityId parent, EntityId proposal, ElementName name, StandardText description)
            {
                if(parent == null)
                {
                    throw new ArgumentNullException(nameof(parent));
                }

                return new ProposalBreakdownStructure(id, parent, proposal, name)
                {
                    description = description
                };
            }

            [Obsolete]
            public static ProposalBreakdownStructure CreateCopyDomainEvent(EntityId sourceProposal, EntityId targetProposal, CopyResult result)
            {
                if (sourceProposal == null)
                {
                    throw new ArgumentNullException(nameof(sourceProposal));
                }

                if (targetProposal == null)
                {
                    throw new ArgumentNullException(nameof(targetProposal));
                }

                if (result == null)
                {
                    throw new ArgumentNullException(nameof(result));
                }

                var source = new ProposalBreakdownStructure(result.OldId, result.OldParentId.HasValue ? (EntityId)result.OldParentId.Value : null, sourceProposal, result.OldName);
                var target = new ProposalBreakdownStructure(result.NewId, result.NewParentId.HasValue ? (EntityId)result.NewParentId.Value : null, targetProposal, result.NewName);

                target.Record(new ProposalBreakdownStructureCopied(source, target));

                return target;
            }
        }
    }
}
