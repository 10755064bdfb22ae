/*
 * Two-level base for notification events. The non-generic class checks and stores the
 * notification, event info and proposal. The generic subclass exposes that event info as its
 * concrete type by casting the stored field.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public abstract class NotificationEvent : DomainEvent
	{
		/// <summary>
		/// Kept as the base EventInfo type so the non-generic constructor can store any kind; the
		/// typed getter below reads it back.
		/// </summary>
		protected EventInfo eventInfo;
		public NotificationEvent(Notification notification, EventInfo eventInfo, Proposal proposal)
		{
			if (notification == null) throw new ArgumentNullException("notification");
			if (eventInfo == null) throw new ArgumentNullException("eventInfo");

			Notification = notification;
			this.eventInfo = eventInfo;
			// Proposal is not checked and may be null.
			Proposal = proposal;
		}

		public Notification Notification { get; private set; }

		public Proposal Proposal { get; private set; }
	}

	public abstract class NotificationEvent<TEventInfo> : NotificationEvent where TEventInfo : EventInfo
	{
		public NotificationEvent(Notification notification, TEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }

		public TEventInfo EventInfo
		{
			// The generic constructor only accepts a TEventInfo, so this cast holds unless a
			// subclass reassigns the protected field with another EventInfo type.
			get { return (TEventInfo) eventInfo; }
		}
	}
}
