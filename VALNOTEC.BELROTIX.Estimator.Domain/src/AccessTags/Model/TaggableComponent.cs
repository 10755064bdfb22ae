/*
 * Holds the access tags of one proposal, proposal template, PBS item or task, and records domain
 * events when it is created, retagged or deleted. The ComponentType given at construction decides
 * which ids are required and which event class each builder picks. Every type other than Proposal
 * and ProposalTemplate must have both a container and a proposal. Factory methods build new
 * components, CreateFrom rebuilds a stored one from its snapshot, and GetSnapshot writes it back.
 * The file also holds the exceptions raised by the access-tag rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    /// <summary>
    /// Adds a container, a proposal and a type to the shared tag list; tags change through the base
    /// class methods, and OnTagsUpdated reports them against the tags held at construction.
    /// </summary>
    public sealed class TaggableComponent : TaggableComponentBase, ITaggableComponent, ITagProvider
    {
        /// <summary>
        /// Changes only through UpdateContainer; proposal and type stay as built.
        /// </summary>
        private EntityId container;
        private EntityId proposal;
        private ComponentType type;

        /// <summary>
        /// created goes to the base unchanged: the Factory builders pass true, while CreateFrom
        /// leaves it false.
        /// </summary>
        private TaggableComponent(EntityId id, EntityId source, EntityId container, EntityId proposal, ComponentType type, IEnumerable<TagInfo> tags, bool created = false)
            : base(id, source, tags, created)
        {
            // A Proposal or ProposalTemplate needs no container; any other type throws on a null
            // one, so CreatePBS with a null container fails here before any field is set.
            switch (type)
            {
                case ComponentType.Proposal:
                case ComponentType.ProposalTemplate: break;
                default: if (container == null) throw new ArgumentNullException(nameof(container)); break;
            }

            // Same rule for the proposal id, checked after the container, so a PBS item with both
            // ids null reports the container.
            switch (type)
            {
                case ComponentType.Proposal:
                case ComponentType.ProposalTemplate: break;
                default: if (proposal == null) throw new ArgumentNullException(nameof(proposal)); break;
            }

            this.container = container;
            this.proposal = proposal;
            this.type = type;
        }

        public EntityId Container { get { return container; } }

        public EntityId Proposal { get { return proposal; } }

        public ComponentType Type { get { return type; } }

        /// <summary>
        /// Moves a non-proposal component under another container; it only reassigns the field and
        /// records no event.
        /// </summary>
        public void UpdateContainer(EntityId newContainer)
        {
            // Proposal and ProposalTemplate have no container to move, so both are refused.
            if (Type == ComponentType.Proposal || Type == ComponentType.ProposalTemplate)
                throw new ArgumentException();
            // A null newContainer is rejected, so the container is never cleared.
            if (newContainer == null)
                throw new ArgumentNullException(nameof(newContainer));

            if (container == newContainer)
                return;

            container = newContainer;
        }

        /// <summary>
        /// Records the updated-tags event for Type and passes Original, the tags held when this
        /// object was built, as the previous set. PBS and Task events also take actualTags and
        /// actualContainer, and actualTags must then be non-null because ToArray is called on it.
        /// Any other type makes the event factory throw InvalidOperationException.
        /// </summary>
        public void OnTagsUpdated(EntityId actualContainer = null, IEnumerable<TagInfo> actualTags = null)
        {
            Record(DomainEventFactory.CreateTagsUpdated(this, Original, actualContainer, actualTags));
        }

        /// <summary>
        /// Records the created event for Type; Proposal and ProposalTemplate ignore both arguments,
        /// PBS and Task need non-null actualTags, and any other type records nothing.
        /// </summary>
        public void OnTaggableComponentCreated(EntityId actualContainer = null, IEnumerable<TagInfo> actualTags = null)
        {
            if (type == ComponentType.Proposal) Record(new DomainEvents.ProposalTaggableComponentCreated(this));
            else if (type == ComponentType.PBS) Record(new DomainEvents.PBSTaggableComponentCreated(this, actualTags.ToArray(), actualContainer));
            else if (type == ComponentType.Task) Record(new DomainEvents.TaskTaggableComponentCreated(this, actualTags.ToArray(), actualContainer));
            else if (type == ComponentType.ProposalTemplate) Record(new DomainEvents.ProposalTemplateTaggableComponentCreated(this));
        }

        /// <summary>
        /// Proposal and Container become null when their ids are null, as for a component built by
        /// CreateProposal.
        /// </summary>
        public TaggableComponentSnapshot GetSnapshot()
        {
            return new TaggableComponentSnapshot
            {
                Id = id.Value,
                Source = Source.Value,
                ComponentType = Type,
                Proposal = proposal?.Value,
                Container = container?.Value,
                Tags = Tags.Select(t => t.GetSnapshot()).ToList()
            };
        }

        /// <summary>
        /// Runs the caller's onDelete first, if one is given, then records a deleted event with the
        /// current tags as the previous set.
        /// </summary>
        public static void Delete(TaggableComponent component, Action<TaggableComponent> onDelete)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            onDelete?.Invoke(component);
            // CreateTagsDeleted knows only Proposal and ProposalTemplate, so for a PBS item or
            // task it throws InvalidOperationException after onDelete has already run.
            component.Record(DomainEventFactory.CreateTagsDeleted(component, component.Tags.ToArray()));
        }

        public static class Factory
        {
            /// <summary>
            /// The only builder that records its created event itself; container and proposal stay
            /// null.
            /// </summary>
            public static TaggableComponent CreateProposal(EntityId id, EntityId source, IEnumerable<TagInfo> tags)
            {
                var component = new TaggableComponent(id, source, null, null, ComponentType.Proposal, tags, created: true);
                component.Record(new DomainEvents.ProposalTaggableComponentCreated(component));
                return component;
            }

            /// <summary>
            /// Records no event, nor do CreatePBS and CreateTask; their created events come from
            /// OnTaggableComponentCreated.
            /// </summary>
            public static TaggableComponent CreateProposalTemplate(EntityId id, EntityId source, IEnumerable<TagInfo> tags)
            {
                return new TaggableComponent(id, source, null, null, ComponentType.ProposalTemplate, tags, created: true);
            }

            /// <summary>
            /// A null tags argument becomes an empty list in the base.
            /// </summary>
            public static TaggableComponent CreatePBS(EntityId id, EntityId source, EntityId container, EntityId proposal, IEnumerable<TagInfo> tags = null)
            {
                return new TaggableComponent(id, source, container, proposal, ComponentType.PBS, tags, created: true);
            }

            public static TaggableComponent CreateTask(EntityId id, EntityId source, EntityId container, EntityId proposal, IEnumerable<TagInfo> tags = null)
            {
                return new TaggableComponent(id, source, container, proposal, ComponentType.Task, tags, created: true);
            }

            /// <summary>
            /// Rebuilds a stored component with created false and records no event. Null snapshot
            /// Tags give an empty list, and a missing Container or Proposal becomes a null id,
            /// which the constructor accepts only for the two proposal types.
            /// </summary>
            public static TaggableComponent CreateFrom(TaggableComponentSnapshot snapshot)
            {
                var tags = new List<TagInfo>();
                if (snapshot.Tags != null)
                {
                    foreach (var tagSnapshot in snapshot.Tags)
                    {
                        tags.Add(new TagInfo(tagSnapshot.Tag));
                    }
                }

                return new TaggableComponent(snapshot.Id, snapshot.Source, snapshot.Container.HasValue ? (EntityId)snapshot.Container.Value : null, snapshot.Proposal.HasValue ? (EntityId)snapshot.Proposal.Value : null, snapshot.ComponentType, tags);
            }
        }

        /// <summary>
        /// Maps a component's type to its event class: the update builder covers four types, the
        /// delete builder two.
        /// </summary>
        private static class DomainEventFactory
        {
            public static DomainEvent CreateTagsUpdated(TaggableComponent component, TagInfo[] previous, EntityId actualContainer = null, IEnumerable<TagInfo> actualTags = null)
            {
                if (component.Type == ComponentType.Proposal)
                    return new DomainEvents.ProposalTagsUpdated(component, previous);
                else if (component.Type == ComponentType.PBS)
                    return new DomainEvents.PBSTagsUpdated(component, actualTags.ToArray(), previous, actualContainer);
                else if (component.Type == ComponentType.Task)
                    return new DomainEvents.TaskTagsUpdated(component, actualTags.ToArray(), previous, actualContainer);
                else if (component.Type == ComponentType.ProposalTemplate)
                    return new DomainEvents.ProposalTemplateTagsUpdated(component, previous);

                throw new InvalidOperationException();
            }

            public static DomainEvent CreateTagsDeleted(TaggableComponent component, TagInfo[] previous)
            {
                if (component.Type == ComponentType.Proposal)
                    return new DomainEvents.ProposalTagsDeleted(component, previous);
                else if (component.Type == ComponentType.ProposalTemplate)
                    return new DomainEvents.ProposalTemplateTagsDeleted(component, previous);

                throw new InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// The source id is required; the message names the type and the id's value.
    /// </summary>
    public sealed class TaggableComponentNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public TaggableComponentNotFoundException(EntityId source, ComponentType type) : base(null)
        {
            Id = source ?? throw new ArgumentNullException(nameof(source));
            Type = type;
        }

        public EntityId Id { get; private set; }

        public ComponentType Type { get; private set; }

        protected override string GetMessage()
        {
            return $"Component for {Type} '{Id.Value}' not found.";
        }
    }

    /// <summary>
    /// Keeps the component type for callers, though the message does not include it.
    /// </summary>
    public sealed class UnableToRemoveAllTagsException : SharedKernel.Exceptions.EstimatorException
    {
        public UnableToRemoveAllTagsException(ComponentType type) : base(null)
        {
            Type = type;
        }

        public ComponentType Type { get; private set; }

        protected override string GetMessage()
        {
            return $"Unable to remove all tags.";
        }
    }

    public sealed class UnableToRemoveTagException : SharedKernel.Exceptions.EstimatorException
    {
        public UnableToRemoveTagException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"Unable to remove the access tag(s). At least one item in the selection has no other tag assigned to it.";
        }
    }

    public sealed class UserHasNoAccessToAllItemsException : SharedKernel.Exceptions.EstimatorException
    {
        public UserHasNoAccessToAllItemsException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"The proposal has items with access tags. To complete this process, you need access to all items in the proposal.";
        }
    }

    public sealed class MoveNotSupportedByTagsException : SharedKernel.Exceptions.EstimatorException
    {
        public MoveNotSupportedByTagsException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"Move the item to a location that has all the item's access tags.";
        }
    }

    public sealed class CopyNotSupportedByTagsException : SharedKernel.Exceptions.EstimatorException
    {
        public CopyNotSupportedByTagsException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"Copy the item to a location that has all the item's access tags.";
        }
    }

    public sealed class AssignNotSupportedByUserTagsException : SharedKernel.Exceptions.EstimatorException
    {
        public AssignNotSupportedByUserTagsException() : base(null)
        {
        }

        protected override string GetMessage()
        {
            return $"At least one of your access tags must be assigned to the item.";
        }
    }
}
