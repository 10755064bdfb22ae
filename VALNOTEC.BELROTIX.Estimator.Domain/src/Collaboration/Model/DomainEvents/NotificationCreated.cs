/*
 * Immutable event that ties a newly created Notification to the EventInfo it came from and to a
 * Proposal. The constructor sets all three properties, and their private setters keep them from
 * changing afterwards.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class NotificationCreated : DomainEvent
	{
		public NotificationCreated(Notification notification, EventInfo eventInfo, Proposal proposal)
		{
			if (notification == null) throw new ArgumentNullException("notification");
			// Only notification and eventInfo are required; a null for either throws
			// ArgumentNullException before any property is set.
			if (eventInfo == null) throw new ArgumentNullException("eventInfo");

			Notification = notification;
			EventInfo = eventInfo;
			// Proposal is not null-checked, so handlers must accept a null Proposal.
			Proposal = proposal;
		}

		public Notification Notification { get; private set; }

		public EventInfo EventInfo { get; private set; }	
		
		public Proposal Proposal { get; private set; }	
	}
}
