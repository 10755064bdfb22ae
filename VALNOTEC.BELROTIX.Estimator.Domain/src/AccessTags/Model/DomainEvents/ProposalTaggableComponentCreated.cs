/*
 * Domain event for a proposal's new taggable component. The constructor throws
 * InvalidOperationException unless the component's type is Proposal, so Component only ever holds
 * a proposal component.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class ProposalTaggableComponentCreated : DomainEvent
    {
        public ProposalTaggableComponentCreated(TaggableComponent component)
        {
            if (component.Type != ComponentType.Proposal)
				throw new InvalidOperationException();
			Component = component;
        }
		public TaggableComponent Component { get; }
    }
}
