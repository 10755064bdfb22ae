/*
 * Tag-update events for proposal and proposal-template components, each keeping the component and
 * its tags before the change.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class ProposalTagsUpdated : DomainEvent
    {
        /// <summary>
        /// A component whose type is not Proposal throws InvalidOperationException, so the event
        /// cannot describe another component kind.
        /// </summary>
        public ProposalTagsUpdated(TaggableComponent component, TagInfo[] previous)
        {
            if (component.Type != ComponentType.Proposal)
				throw new InvalidOperationException();
			Component = component;
            Previous = previous;
        }
		public TaggableComponent Component { get; }
        public TagInfo[] Previous { get; }
    }

	public sealed class ProposalTemplateTagsUpdated : DomainEvent
	{
		/// <summary>
		/// Same rule, but only ProposalTemplate components pass.
		/// </summary>
		public ProposalTemplateTagsUpdated(TaggableComponent component, TagInfo[] previous)
		{
			if (component.Type != ComponentType.ProposalTemplate)
				throw new InvalidOperationException();
			Component = component;
			Previous = previous;
		}
		public TaggableComponent Component { get; }
		public TagInfo[] Previous { get; }
	}
}
