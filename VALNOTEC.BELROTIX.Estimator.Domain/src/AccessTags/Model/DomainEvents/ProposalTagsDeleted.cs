/*
 * Three events on proposal and proposal-template components: creation of a template component and
 * tag deletion for each kind. Each constructor checks the component type first and throws
 * InvalidOperationException on a mismatch.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
	/// <summary>
	/// Accepts only ProposalTemplate components.
	/// </summary>
	public sealed class ProposalTemplateTaggableComponentCreated : DomainEvent
	{
		public ProposalTemplateTaggableComponentCreated(TaggableComponent component)
		{

			if (component.Type != ComponentType.ProposalTemplate)
				throw new InvalidOperationException();
			Component = component;
		}
		public TaggableComponent Component { get; }
	}

	/// <summary>
	/// Holds the proposal component and the tags it had before deletion; only Proposal components
	/// are accepted.
	/// </summary>
	public sealed class ProposalTagsDeleted : DomainEvent
    {
        public ProposalTagsDeleted(TaggableComponent component, TagInfo[] previous)
        {
            if (component.Type != ComponentType.Proposal)
				throw new InvalidOperationException();
			Component = component;
            Previous = previous;
        }
        public TagInfo[] Previous { get; }
		public TaggableComponent Component { get; }
	}

	/// <summary>
	/// Same as ProposalTagsDeleted, but for ProposalTemplate components.
	/// </summary>
	public sealed class ProposalTemplateTagsDeleted : DomainEvent
	{
		public ProposalTemplateTagsDeleted(TaggableComponent component, TagInfo[] previous)
		{
			if (component.Type != ComponentType.ProposalTemplate)
			{
				throw new InvalidOperationException();
			}
			Component = component;
			Previous = previous;
		}
		public TagInfo[] Previous { get; }
		public TaggableComponent Component { get; }
	}
}
