/*
 * Stores and loads collaboration notifications through an Entity Framework context, converting
 * between domain Notification objects and NotificationData rows by way of NotificationSnapshot
 * values built by DataHelper and the Notification factory. Create, Update and both Delete
 * overloads only change what the shared context tracks; none of them saves, so their effect
 * reaches the database only once the context's changes are saved. The lookups filter by id,
 * follower or activity, and the reply and comment lookups join event-info rows of the given
 * activity type to notifications on the event id. Those two lookups then read each event's data in
 * memory to match the reply or comment id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Repository whose queries and changes all go through the Context supplied by
    /// BaseContextProvider, so every method here shares that one context's tracked state.
    /// </summary>
    public class NotificationRepository : BaseContextProvider, INotificationRepository
    {
        /// <summary>
        /// The context is handed to the base class, which exposes it to every method here as
        /// this.Context.
        /// </summary>
        public NotificationRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Resolves a single notification by its id and rebuilds the domain object from the stored
        /// row; a null id is rejected before any query runs.
        /// </summary>
        public virtual async Task<Notification> FindByAsync(EntityId id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            // SingleOrDefaultAsync returns null when no row matches but throws when two rows share
            // the id.
            var notificationData = await this.Context.NotificationSet
                .SingleOrDefaultAsync(c => c.Id == id.Value);

            // A missing row gives null to the caller instead of an exception.
            if (notificationData == null)
                return null;
            // The row is first turned into a snapshot, and the domain Notification is created only
            // from that snapshot, never directly from the data row.
            Data.Collaboration.NotificationSnapshot snapshot = DataHelper.GetSnapshot(notificationData);
            return Notification.Factory.CreateFrom(snapshot);
        }
        /// <summary>
        /// Registers a new notification with the context; the row is written only when the
        /// context's changes are saved.
        /// </summary>
        public virtual void Create(Notification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            Data.Collaboration.NotificationSnapshot snapshot = notification.GetSnapshot();
            // Builds a NotificationData row from the domain snapshot and adds it to the set.
            this.Context.NotificationSet.Add(DataHelper.GetNotificationData(snapshot));
        }

        /// <summary>
        /// Marks the stored row of one notification for removal.
        /// </summary>
        public virtual void Delete(Notification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            // Single loads the row by the notification's id and throws when no row, or more than
            // one, has that id, so deleting an unknown notification fails here rather than
            // silently.
            NotificationData data = this.Context.NotificationSet
                .Single(c => c.Id == notification.Id.Value);
            // Remove only marks the row as deleted in the context; the delete happens when changes
            // are saved.
            this.Context.NotificationSet.Remove(data);
        }

        /// <summary>
        /// Removes every stored row whose id belongs to one of the given notifications; ids with no
        /// row are simply not matched.
        /// </summary>
        public virtual void Delete(IEnumerable<Notification> notifications)
        {
            if (notifications == null) throw new ArgumentNullException(nameof(notifications));
            // The ids are copied into a list before querying, so the Contains below works on a
            // fixed set of Guid values rather than on the caller's sequence.
            List<Guid> ids = notifications.Select(n => n.Id.Value).ToList();

            // This builds a query only; it runs when RemoveRange enumerates it to find the rows to
            // mark.
            IQueryable<NotificationData> data = this.Context.NotificationSet.Where(
                n => ids.Contains(n.Id));
            // An empty input gives an empty id list, no matching rows and nothing marked for
            // removal.
            this.Context.NotificationSet.RemoveRange(data);
        }

        /// <summary>
        /// Writes a changed domain notification back onto its stored row.
        /// </summary>
        public virtual void Update(Notification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            // Loads the existing row, throwing when no row or more than one row has the
            // notification's id.
            NotificationData data = this.Context.NotificationSet
                .Single(c => c.Id == notification.Id.Value);
            // DataHelper.Map takes the loaded row and a fresh snapshot of the notification, so the
            // change lands on the row the context already holds instead of on a newly attached
            // copy.
            DataHelper.Map(data, notification.GetSnapshot());
        }

        /// <summary>
        /// Returns every notification addressed to the given follower; the list is empty when there
        /// are none.
        /// </summary>
        public virtual async Task<IEnumerable<Notification>> FindByFollowerAsync(EntityId follower)
        {
            if (follower == null) throw new ArgumentNullException(nameof(follower));
            // The filter runs in the database, and each matching row is converted to a domain
            // Notification through a snapshot as the results are read.
            return await this.Context.NotificationSet
                .Where(n => n.FollowerId == follower.Value)
                .Select(n => Notification.Factory.CreateFrom(DataHelper.GetSnapshot(n)))
                .ToListAsync();
        }

        /// <summary>
        /// Returns notifications of one activity feed, matched on both the feed id and the activity
        /// type, so the same id under another type yields nothing.
        /// </summary>
        public virtual async Task<IEnumerable<Notification>> FindByActivityAsync(EntityId activity, Data.Collaboration.ActivityType type)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            // Both conditions are part of the database filter; ToListAsync materialises the whole
            // result before returning.
            return await this.Context.NotificationSet
                .Where(n => n.ActivityFeedId == activity.Value && n.ActivityType == type)
                .Select(n => Notification.Factory.CreateFrom(DataHelper.GetSnapshot(n)))
                .ToListAsync();
        }

        /// <summary>
        /// Finds notifications raised by a reply-added event in the given activity whose event data
        /// names replyId. The result is a deferred sequence, so its queries run only when the
        /// caller enumerates it. Each of the four branches follows the same path: join event info
        /// to notifications on ActivityEventId, filter in the database by the reply-added event
        /// type and activity id, then switch to in-memory evaluation with AsEnumerable to read each
        /// event's data. The reply id sits inside that data and is only reachable after
        /// DataHelper.GetSnapshot.
        /// </summary>
        public virtual IEnumerable<Notification> FindByReplyAsync(EntityId activity, Data.Collaboration.ActivityType type, EntityId replyId)
        {
            if (type == Data.Collaboration.ActivityType.System)
            {
                // Every branch expects events of the reply-added type to carry the matching
                // ReplyAddedData; the as cast gives null for any other data type, and reading
                // Reply from it would then throw during enumeration.
                return this.Context.SystemEventInfoSet.Join(this.Context.NotificationSet,
                        systemEvent => systemEvent.Id, notification => notification.ActivityEventId,
                        (systemEvent, notification) => new { systemEvent, notification }).Where(
                        h => (int)h.systemEvent.DataType == (int)Data.Collaboration.EventType.SystemReplyAdded &&
                        h.systemEvent.SystemActivityId == activity.Value).AsEnumerable()
                        .Select(r => new { EventInfoSnapshot = DataHelper.GetSnapshot(r.systemEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.SystemReplyAddedData).Reply == replyId.Value)
                        .Select(r => r.Notification);
            }
            // Proposal activities use their own event-info set and ProposalReplyAdded data, but
            // match in the same way as the system branch.
            if (type == Data.Collaboration.ActivityType.Proposal)
            {
                return this.Context.ProposalEventInfoSet.Join(this.Context.NotificationSet,
                        proposalEvent => proposalEvent.Id, notification => notification.ActivityEventId,
                        (proposalEvent, notification) => new { proposalEvent, notification }).Where(
                        h => (int)h.proposalEvent.DataType == (int)Data.Collaboration.EventType.ProposalReplyAdded &&
                        h.proposalEvent.ProposalActivityId == activity.Value).AsEnumerable()
                        .Select(r => new { EventInfoSnapshot = DataHelper.GetSnapshot(r.proposalEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification)) })
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalReplyAddedData).Reply == replyId.Value)
                        .Select(r => r.Notification);
            }
            // Task activities match TaskReplyAdded events on TaskActivityId and read the reply id
            // from TaskReplyAddedData.
            if (type == Data.Collaboration.ActivityType.Task)
            {
                return this.Context.TaskEventInfoSet.Join(this.Context.NotificationSet,
                        taskEvent => taskEvent.Id, notification => notification.ActivityEventId,
                        (taskEvent, notification) => new { taskEvent, notification }).Where(
                        h => (int)h.taskEvent.DataType == (int)Data.Collaboration.EventType.TaskReplyAdded &&
                        h.taskEvent.TaskActivityId == activity.Value).AsEnumerable()
                        .Select(r => new { EventInfoSnapshot = DataHelper.GetSnapshot(r.taskEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification)) })
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.TaskReplyAddedData).Reply == replyId.Value)
                        .Select(r => r.Notification);
            }
            // The PBS type maps to the ProposalBreakdownStructure event and data types and filters
            // on PBSActivityId.
            if (type == Data.Collaboration.ActivityType.PBS)
            {
                return this.Context.PBSEventInfoSet.Join(this.Context.NotificationSet,
                        pbsEvent => pbsEvent.Id, notification => notification.ActivityEventId,
                        (pbsEvent, notification) => new { pbsEvent, notification }).Where(
                        h => (int)h.pbsEvent.DataType == (int)Data.Collaboration.EventType.ProposalBreakdownStructureReplyAdded &&
                        h.pbsEvent.PBSActivityId == activity.Value).AsEnumerable()
                        .Select(r => new { EventInfoSnapshot = DataHelper.GetSnapshot(r.pbsEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification)) })
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalBreakdownStructureReplyAddedData).Reply == replyId.Value)
                        .Select(r => r.Notification);
            }
            // Any activity type other than System, Proposal, Task or PBS is rejected with an
            // ArgumentException.
            throw new ArgumentException();
        }

        /// <summary>
        /// Finds every notification tied to one comment: those from its comment-created event,
        /// followed by those from reply-added events whose data names the same comment. Like the
        /// reply lookup, it runs synchronously and returns a deferred sequence, except for the
        /// comment existence check, which runs at once. As an example, if the creation event has
        /// notifications for 2 followers and each of 3 reply events has 2, enumerating the result
        /// yields 2 + 6 = 8 notifications, the 2 creation ones first.
        /// </summary>
        public virtual IEnumerable<Notification> FindByCommentAsync(EntityId activity, Data.Collaboration.ActivityType type, EntityId commentId)
        {
            if (type == Data.Collaboration.ActivityType.System)
            {
                // Database side filters by the comment-created event type and activity id; the
                // comment id is then compared in memory against SystemCommentCreatedData.Comment.
                IEnumerable<Notification> systemReply = this.Context.SystemEventInfoSet.Join(this.Context.NotificationSet,
                        systemEvent => systemEvent.Id, notification => notification.ActivityEventId,
                        (systemEvent, notification) => new { systemEvent, notification }).Where(
                        h => (int) h.systemEvent.DataType == (int)Data.Collaboration.EventType.SystemCommentCreated &&
                        h.systemEvent.SystemActivityId == activity.Value).AsEnumerable()
                        .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.systemEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.SystemCommentCreatedData).Comment == commentId.Value)
                        .Select(r => r.Notification);

                // The loaded comment is not kept; this call runs immediately and throws when no
                // comment, or more than one, has commentId, so the method fails before returning
                // any sequence.
                this.Context.SystemCommentSet.Where(c => c.Id == commentId.Value)
                    .Include(c => c.Replies).Single();
                // Reply-added events are matched by the Comment field of their data rather than by
                // a reply id, which picks up the notifications for every reply under this comment.
                IEnumerable<Notification> systemReplyAdded = this.Context.SystemEventInfoSet.Join(this.Context.NotificationSet,
                        systemEvent => systemEvent.Id, notification => notification.ActivityEventId,
                        (systemEvent, notification) => new { systemEvent, notification }).Where(
                        h => (int)h.systemEvent.DataType == (int)Data.Collaboration.EventType.SystemReplyAdded &&
                        h.systemEvent.SystemActivityId == activity.Value).AsEnumerable()
                        .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.systemEvent),
                            Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                        .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.SystemReplyAddedData).Comment == commentId.Value)
                        .Select(r => r.Notification);
                // Concat keeps the two sequences in order and keeps duplicates; neither query runs
                // until the result is enumerated.
                return systemReply.Concat(systemReplyAdded);
            }
            // The proposal branch repeats the same steps with the proposal event-info and comment
            // sets and the proposal comment-created and reply-added data types.
            if (type == Data.Collaboration.ActivityType.Proposal)
            {
                IEnumerable<Notification> proposalCommentCreated = this.Context.ProposalEventInfoSet
                    .Join(this.Context.NotificationSet,
                        proposalEvent => proposalEvent.Id, notification => notification.ActivityEventId,
                        (proposalEvent, notification) => new { proposalEvent, notification })
                        .Where(h => (int) h.proposalEvent.DataType == (int)Data.Collaboration.EventType.ProposalCommentCreated && 
                        h.proposalEvent.ProposalActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.proposalEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalCommentCreatedData).Comment == commentId.Value)
                    .Select(r => r.Notification);

                // Throws when the proposal comment does not exist or its id is not unique; the
                // loaded value is discarded.
                this.Context.ProposalCommentSet.Where(c => c.Id == commentId.Value)
                    .Include(c => c.Replies).Single();
                IEnumerable<Notification> proposalReplyAdded = this.Context.ProposalEventInfoSet
                    .Join(this.Context.NotificationSet,
                        proposalEvent => proposalEvent.Id, notification => notification.ActivityEventId,
                        (proposalEvent, notification) => new { proposalEvent, notification })
                        .Where(h => (int)h.proposalEvent.DataType == (int)Data.Collaboration.EventType.ProposalReplyAdded &&
                        h.proposalEvent.ProposalActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.proposalEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalReplyAddedData).Comment == commentId.Value)
                    .Select(r => r.Notification);
                // Proposal comment-created notifications come first, then those from replies to
                // that comment.
                return proposalCommentCreated.Concat(proposalReplyAdded);
            }
            // The task branch follows the same steps, using TaskActivityId and the task
            // comment-created and reply-added data types.
            if (type == Data.Collaboration.ActivityType.Task)
            {
                IEnumerable<Notification> taskCommentCreated = this.Context.TaskEventInfoSet
                    .Join(this.Context.NotificationSet,
                        taskEvent => taskEvent.Id, notification => notification.ActivityEventId,
                        (taskEvent, notification) => new { taskEvent, notification })
                        .Where(h => (int)h.taskEvent.DataType == (int)Data.Collaboration.EventType.TaskCommentCreated && 
                        h.taskEvent.TaskActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.taskEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.TaskCommentCreatedData).Comment == commentId.Value)
                    .Select(r => r.Notification);

                this.Context.TaskCommentSet.Where(c => c.Id == commentId.Value)
                    .Include(c => c.Replies).Single();
                IEnumerable<Notification> taskReplyAdded = this.Context.TaskEventInfoSet
                    .Join(this.Context.NotificationSet,
                        taskEvent => taskEvent.Id, notification => notification.ActivityEventId,
                        (taskEvent, notification) => new { taskEvent, notification })
                        .Where(h => (int)h.taskEvent.DataType == (int)Data.Collaboration.EventType.TaskReplyAdded &&
                        h.taskEvent.TaskActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.taskEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.TaskReplyAddedData).Comment == commentId.Value)
                    .Select(r => r.Notification);
                return taskCommentCreated.Concat(taskReplyAdded);
            }
            // PBS activities use the ProposalBreakdownStructure comment-created and reply-added
            // event and data types, matched on PBSActivityId.
            if (type == Data.Collaboration.ActivityType.PBS)
            {
                // Although named taskCommentCreated, this sequence reads PBS events and holds the
                // PBS comment-created notifications.
                IEnumerable<Notification> taskCommentCreated = this.Context.PBSEventInfoSet
                    .Join(this.Context.NotificationSet,
                        pbsEvent => pbsEvent.Id, notification => notification.ActivityEventId,
                        (pbsEvent, notification) => new { pbsEvent, notification })
                        .Where(h => (int)h.pbsEvent.DataType == (int)Data.Collaboration.EventType.ProposalBreakdownStructureCommentCreated &&
                        h.pbsEvent.PBSActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.pbsEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalBreakdownStructureCommentCreatedData).Comment == commentId.Value)
                    .Select(r => r.Notification);

                // Throws when no PBS comment, or more than one, has commentId; the result is not
                // used further.
                this.Context.PBSCommentSet.Where(c => c.Id == commentId.Value)
                    .Include(c => c.Replies).Single();
                IEnumerable<Notification> pbsReplyAdded = this.Context.PBSEventInfoSet
                    .Join(this.Context.NotificationSet,
                        pbsEvent => pbsEvent.Id, notification => notification.ActivityEventId,
                        (pbsEvent, notification) => new { pbsEvent, notification })
                        .Where(h => (int)h.pbsEvent.DataType == (int)Data.Collaboration.EventType.ProposalBreakdownStructureReplyAdded &&
                        h.pbsEvent.PBSActivityId == activity.Value).AsEnumerable()
                    .Select(r => new {EventInfoSnapshot = DataHelper.GetSnapshot(r.pbsEvent),
                    Notification = Notification.Factory.CreateFrom(DataHelper.GetSnapshot(r.notification))})
                    .Where(r => (r.EventInfoSnapshot.Data as Domain.Collaboration.Model.Data.ProposalBreakdownStructureReplyAddedData).Comment == commentId.Value)
                    .Select(r => r.Notification);

                // PBS comment-created notifications are followed by PBS reply-added notifications
                // for the same comment.
                return taskCommentCreated.Concat(pbsReplyAdded);
            }
            // Activity types without a branch above end here with an ArgumentException, before any
            // query is built.
            throw new ArgumentException();
        }
    }
}
