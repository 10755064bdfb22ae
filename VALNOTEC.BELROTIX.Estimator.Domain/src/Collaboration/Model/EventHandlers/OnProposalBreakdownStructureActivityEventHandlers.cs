/*
 * Handles activity events on a proposal's breakdown structure (PBS). A shared generic base pins
 * the collaboration-event and notification types to ProposalBreakdownStructure and its event info.
 * That base resolves the activity feed through the PBS activity repository after checking that the
 * event is tagged with the PBS activity type. The task creation and deletion, move, rename,
 * comment, reply, lock and unlock handlers each forward HandleAsync to the inherited
 * HandleCoreAsync and only build their typed notification event in CreateEvent. The reply-removed
 * and comment-deleted handlers bypass that base; they find stored notifications under the PBS
 * activity type, record deletion events and delete the notifications.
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
	/// <summary>
	/// Generic base for the PBS handlers that go through HandleCoreAsync. The constraints restrict
	/// TEvent to events about a ProposalBreakdownStructure carrying
	/// ProposalBreakdownStructureEventInfo, and TNotificationEvent to notification events over that
	/// same event info. This lets EventInfo pass straight from one to the other in CreateEvent.
	/// </summary>
	public abstract class
		OnProposalBreakdownStructureActivityEventsBase<TEvent, TNotificationEvent> :
			OnProposalCollaborationEvent<TEvent, ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo,
				TNotificationEvent>
		where TEvent : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
		where TNotificationEvent : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public OnProposalBreakdownStructureActivityEventsBase(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// Sealed, so derived handlers cannot change how the feed is found; they differ only in
		/// CreateEvent.
		/// </summary>
		protected sealed override async Task<ActivityFeed> GetActivityFeedAsync(TEvent @event)
		{
			// An event tagged with any other activity type is rejected before the repository is
			// touched; for example, a PBS handler given an event with ActivityType.Proposal throws
			// InvalidOperationException here.
			if (@event.EventInfo.ActivityType != ActivityType.PBS)
			{
				throw new InvalidOperationException();
			}

			// The feed is resolved through IProposalBreakdownStructureActivityRepository by the
			// event info's ActivityFeed, passing null for the remaining two FindByAsync arguments.
			return await Provider.GetService<IProposalBreakdownStructureActivityRepository>()
				.FindByAsync(@event.EventInfo.ActivityFeed, null, null);
		}
	}

	public sealed class OnProposalBreakdownStructureEventTaskCreated :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityTaskCreated,
			ProposalBreakdownStructureTaskCreatedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityTaskCreated>
	{
		public OnProposalBreakdownStructureEventTaskCreated(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityTaskCreated @event,
			IDomainContext context)
		{
			// All work is left to the inherited HandleCoreAsync; this handler only contributes
			// CreateEvent.
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureTaskCreatedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityTaskCreated @event)
		{
			// Task creation carries only the shared EventInfo and Proposal; no task-specific data
			// from the event is passed on.
			return new ProposalBreakdownStructureTaskCreatedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}

	public sealed class OnProposalBreakdownStructureEventTaskDeleted :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityTaskDeleted,
			ProposalBreakdownStructureTaskDeletedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityTaskDeleted>
	{
		public OnProposalBreakdownStructureEventTaskDeleted(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityTaskDeleted @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureTaskDeletedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityTaskDeleted @event)
		{
			// Same arguments as task creation; deletion is told apart only by the notification
			// event type.
			return new ProposalBreakdownStructureTaskDeletedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}
	
	public sealed class OnProposalBreakdownStructureEventMoved :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityMoved,
			ProposalBreakdownStructureMovedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityMoved>
	{
		public OnProposalBreakdownStructureEventMoved(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityMoved @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureMovedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityMoved @event)
		{
			// A move and a move as root build identical arguments; the two are distinguished
			// solely by which notification event type is created.
			return new ProposalBreakdownStructureMovedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}
	
	public sealed class OnProposalBreakdownStructureEventMovedAsRoot :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityMovedAsRoot,
			ProposalBreakdownStructureMovedAsRootNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityMovedAsRoot>
	{
		public OnProposalBreakdownStructureEventMovedAsRoot(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityMovedAsRoot @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureMovedAsRootNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityMovedAsRoot @event)
		{
			return new ProposalBreakdownStructureMovedAsRootNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}

	public sealed class OnProposalBreakdownStructureEventRenamed :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityRenamed,
			ProposalBreakdownStructureRenamedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityRenamed>
	{
		public OnProposalBreakdownStructureEventRenamed(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityRenamed @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureRenamedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityRenamed @event)
		{
			// Rename passes no name data; only EventInfo and Proposal reach the notification
			// event.
			return new ProposalBreakdownStructureRenamedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}
	
	public sealed class OnProposalBreakdownStructureEventCommentCreated :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityCommentCreated,
			ProposalBreakdownStructureCommentCreatedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityCommentCreated>
	{
		public OnProposalBreakdownStructureEventCommentCreated(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityCommentCreated @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureCommentCreatedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityCommentCreated @event)
		{
			// Comment creation additionally passes the event's Source, which the Proposal-level
			// comment handler does not.
			return new ProposalBreakdownStructureCommentCreatedNotification(notification, @event.EventInfo,
				@event.Proposal, @event.Source);
		}
	}

	public sealed class OnProposalBreakdownStructureEventReplyAdded :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityReplyAdded,
			ProposalBreakdownStructureReplyAddedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityReplyAdded>
	{
		public OnProposalBreakdownStructureEventReplyAdded(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityReplyAdded @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureReplyAddedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityReplyAdded @event)
		{
			// Passes both Source and the collaborator of the parent Comment, combining what the
			// PBS comment handler and the Proposal-level reply handler each forward.
			return new ProposalBreakdownStructureReplyAddedNotification(notification, @event.EventInfo,
				@event.Proposal, @event.Source, @event.Comment.Collaborator);
		}
	}

	/// <summary>
	/// Removes the notifications for a single reply under the PBS activity type; nothing is
	/// awaited, and a completed task is returned from Task.FromResult.
	/// </summary>
	public sealed class
		OnProposalBreakdownStructureActivityReplyRemoved : DomainEventHandlerBase,
			IDomainEventHandler<ProposalBreakdownStructureActivityReplyRemoved>
	{
		public OnProposalBreakdownStructureActivityReplyRemoved(IServiceProvider provider) : base(provider)
		{
		}

		public Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityReplyRemoved @event,
			IDomainContext context)
		{
			INotificationRepository repository = Provider.GetService<INotificationRepository>();
			EventRecorder eventRecorder = new EventRecorder();

			// Scoped by the parent comment's activity feed, ActivityType.PBS and the removed
			// reply's Id.
			IEnumerable<Notification> notifications = repository.FindByReplyAsync(@event.Comment.ActivityFeed,
				ActivityType.PBS, @event.Reply.Id);

			// Each match is recorded as its own NotificationDeleted; an empty result records
			// nothing.
			foreach (Notification notification in notifications)
			{
				eventRecorder.Record(new NotificationDeleted(notification));
			}

			// Delete is called after recording, on the same sequence that was enumerated above.
			repository.Delete(notifications);

			return Task.FromResult(GetResponse(eventRecorder));
		}
	}

	/// <summary>
	/// Removes all notifications for a deleted PBS comment, in the same way as the Proposal-level
	/// handler but with ActivityType.PBS.
	/// </summary>
	public sealed class OnProposalBreakdownStructureActivityCommentDeleted : DomainEventHandlerBase,
		IDomainEventHandler<ProposalBreakdownStructureActivityCommentDeleted>
	{
		public OnProposalBreakdownStructureActivityCommentDeleted(IServiceProvider provider) : base(provider)
		{
		}

		public Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityCommentDeleted @event,
			IDomainContext context)
		{
			INotificationRepository repository = Provider.GetService<INotificationRepository>();
			EventRecorder eventRecorder = new EventRecorder();

			IEnumerable<Notification> notifications = repository.FindByCommentAsync(@event.Comment.ActivityFeed,
				ActivityType.PBS,
				@event.Comment.Id);

			// Deletions are grouped in one NotificationDeletedBatch instead of one event each;
			// with two matching notifications, the recorder holds a single batch containing two
			// NotificationDeleted entries.
			NotificationDeletedBatch batch = new NotificationDeletedBatch();
			foreach (Notification notification in notifications)
			{
				batch.Add(new NotificationDeleted(notification));
			}

			// The batch is recorded even when empty, so a comment with no notifications still
			// produces one recorded batch event.
			eventRecorder.Record(batch);
			repository.Delete(notifications);

			return Task.FromResult(GetResponse(eventRecorder));
		}
	}
	
	public sealed class OnProposalBreakdownStructureEventLocked :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityLocked,
			ProposalBreakdownStructureLockedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityLocked>
	{
		public OnProposalBreakdownStructureEventLocked(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityLocked @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureLockedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityLocked @event)
		{
			// Locking forwards only EventInfo and Proposal; unlike the Proposal-level lock handler
			// there is no IsLocked flag, since locking and unlocking use separate event types.
			return new ProposalBreakdownStructureLockedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}

	public sealed class OnProposalBreakdownStructureEventUnlocked :
		OnProposalBreakdownStructureActivityEventsBase<ProposalBreakdownStructureActivityUnlocked,
			ProposalBreakdownStructureUnlockedNotification>,
		IDomainEventHandler<ProposalBreakdownStructureActivityUnlocked>
	{
		public OnProposalBreakdownStructureEventUnlocked(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityUnlocked @event,
			IDomainContext context)
		{
			return await HandleCoreAsync(@event, context);
		}

		protected override ProposalBreakdownStructureUnlockedNotification CreateEvent(Notification notification,
			ProposalBreakdownStructureActivityUnlocked @event)
		{
			// Counterpart of the lock handler; the notification event type alone marks the
			// structure as unlocked.
			return new ProposalBreakdownStructureUnlockedNotification(notification, @event.EventInfo,
				@event.Proposal);
		}
	}
}
