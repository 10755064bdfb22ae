/*
 * Turns proposal-level collaboration events into notification work. Three handlers (lock status
 * change, comment created, reply added) forward HandleAsync to the inherited HandleCoreAsync. Each
 * of them supplies only CreateEvent, which wraps a Notification together with the event's
 * EventInfo and Proposal into a typed notification event. The other two handlers (reply removed,
 * comment deleted) look up the stored notifications for that reply or comment under the Proposal
 * activity type. They record deletion events and delete those notifications through
 * INotificationRepository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
	public sealed class OnProposalEventLockStatusUpdated :
		OnProposalActivityEventsBase<ProposalLockStatusUpdated,
			ProposalLockStatusUpdatedNotification>,
		IDomainEventHandler<ProposalLockStatusUpdated>
	{
		public OnProposalEventLockStatusUpdated(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalLockStatusUpdated @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalLockStatusUpdatedNotification CreateEvent(Notification notification,
			ProposalLockStatusUpdated @event)
		{
			// Carries IsLocked along with the shared EventInfo and Proposal, so one notification
			// event type covers both locking and unlocking.
			return new ProposalLockStatusUpdatedNotification(notification, @event.EventInfo, @event.Proposal,
				@event.IsLocked);
		}
	}

	public sealed class OnProposalEventCommentCreated :
		OnProposalActivityEventsBase<ProposalActivityCommentCreated,
			ProposalCommentCreatedNotification>,
		IDomainEventHandler<ProposalActivityCommentCreated>
	{
		public OnProposalEventCommentCreated(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalActivityCommentCreated @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalCommentCreatedNotification CreateEvent(Notification notification,
			ProposalActivityCommentCreated @event)
		{
			return new ProposalCommentCreatedNotification(notification, @event.EventInfo, @event.Proposal);
		}
	}

	public sealed class OnProposalEventReplyAdded :
		OnProposalActivityEventsBase<ProposalActivityReplyAdded,
			ProposalReplyAddedNotification>,
		IDomainEventHandler<ProposalActivityReplyAdded>
	{
		public OnProposalEventReplyAdded(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalActivityReplyAdded @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalReplyAddedNotification CreateEvent(Notification notification,
			ProposalActivityReplyAdded @event)
		{
			// The collaborator passed on is the one on the parent Comment, not a field of the
			// reply itself.
			return new ProposalReplyAddedNotification(notification, @event.EventInfo, @event.Proposal,
				@event.Comment.Collaborator);
		}
	}

	/// <summary>
	/// Removes the notifications tied to one reply; nothing is awaited, and the result is handed
	/// back as an already completed task via Task.FromResult.
	/// </summary>
	public sealed class OnProposalActivityReplyRemoved : DomainEventHandlerBase,
		IDomainEventHandler<ProposalActivityReplyRemoved>
	{
		public OnProposalActivityReplyRemoved(IServiceProvider provider) : base(provider)
		{
		}

		public Task<DomainEventResponse> HandleAsync(ProposalActivityReplyRemoved @event, IDomainContext context)
		{
			INotificationRepository repository = Provider.GetService<INotificationRepository>();
			EventRecorder eventRecorder = new EventRecorder();

			// The lookup is scoped by the parent comment's activity feed, ActivityType.Proposal
			// and the removed reply's Id; FindByReplyAsync's result is used directly as a
			// sequence, without awaiting.
			IEnumerable<Notification> notifications = repository.FindByReplyAsync(@event.Comment.ActivityFeed,
				ActivityType.Proposal,
				@event.Reply.Id);

			// One NotificationDeleted is recorded per matching notification; with no matches
			// nothing is recorded.
			foreach (Notification notification in notifications)
			{
				eventRecorder.Record(new NotificationDeleted(notification));
			}

			// Delete runs after the events are recorded, on the same sequence that was just
			// enumerated.
			repository.Delete(notifications);

			return Task.FromResult(GetResponse(eventRecorder));
		}
	}

	public sealed class OnProposalActivityCommentDeleted : DomainEventHandlerBase,
		IDomainEventHandler<ProposalActivityCommentDeleted>
	{
		public OnProposalActivityCommentDeleted(IServiceProvider provider) : base(provider)
		{
		}

		public Task<DomainEventResponse> HandleAsync(ProposalActivityCommentDeleted @event, IDomainContext context)
		{
			INotificationRepository repository = Provider.GetService<INotificationRepository>();
			EventRecorder eventRecorder = new EventRecorder();

			IEnumerable<Notification> notifications = repository.FindByCommentAsync(@event.Comment.ActivityFeed,
				ActivityType.Proposal,
				@event.Comment.Id);

			// Unlike reply removal, all deletions for the comment go into one
			// NotificationDeletedBatch recorded as a single event; the batch is recorded even when
			// nothing matched, so an empty batch is possible.
			NotificationDeletedBatch batch = new NotificationDeletedBatch();
			foreach (Notification notification in notifications)
			{
				batch.Add(new NotificationDeleted(notification));
			}

			eventRecorder.Record(batch);
			repository.Delete(notifications);

			return Task.FromResult(GetResponse(eventRecorder));
		}
	}
}
