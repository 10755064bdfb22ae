/*
 * Holds an override for one workflow step of a PBS or Task source: the users associated with that
 * step and an optional due date. The source, step and type are fixed when the object is built.
 * Only the users and the due date change, each through an update method that returns early when
 * nothing differs and otherwise records the PBS or Task override-updated event. The factory
 * methods record that event on creation, CreateFrom rebuilds from a snapshot without recording
 * one, and deletion is handed to a callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepOverride : AggregateRoot
    {
        private readonly EntityId source;
        private readonly EntityId step;
        private readonly WorkflowLinkType type;

        /// <summary>
        /// This field is never null: the constructor and UpdateAssociatedUsers both turn a null
        /// list into an empty sequence.
        /// </summary>
        private IEnumerable<AssociatedUser> associatedUsers;

        private DateTime? dueDate;

        /// <summary>
        /// The constructor is private, so instances come only from the Factory methods. A Disabled
        /// type throws, as it does in WorkflowStepAssignment.
        /// </summary>
        private WorkflowStepOverride(
            EntityId id,
            EntityId source,
            EntityId step,
            WorkflowLinkType type,
            IEnumerable<AssociatedUser> associatedUsers,
            DateTime? dueDate = null) : base(id)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.step = step ?? throw new ArgumentNullException(nameof(step));

            if (type == WorkflowLinkType.Disabled)
            {
                throw new InvalidOperationException(nameof(type));
            }

            this.type = type;

            this.associatedUsers = associatedUsers ?? Enumerable.Empty<AssociatedUser>();

            this.dueDate = dueDate;
        }

        public EntityId Source => source;

        public EntityId Step => step;

        public IEnumerable<AssociatedUser> AssociatedUsers => associatedUsers;

        public DateTime? DueDate => dueDate;

        public WorkflowLinkType Type => type;

        public void UpdateAssociatedUsers(IEnumerable<AssociatedUser> users)
        {
            // Passing null when the list is already empty counts as no change, so no event is
            // recorded.
            if (!associatedUsers.Any() && users == null)
            {
                return;
            }

            if (users == null)
            {
                users = Enumerable.Empty<AssociatedUser>();
            }

            // The user list counts as unchanged when the counts match and no current user is
            // missing from the new list under default equality. For example, replacing [A,B] with
            // [B,A] records nothing, while replacing [A,B] with [A,C] records an event.
            if (associatedUsers.Count() == users.Count() && !associatedUsers.Except(users).Any())
            {
                return;
            }

            // The old users are passed into the event along with the override itself.
            IEnumerable<AssociatedUser> previousUsers = associatedUsers;

            associatedUsers = users;

            if (type == WorkflowLinkType.PBS)
            {
                Record(new WorkflowStepPBSOverrideUpdated(this, previousUsers));
            }
            else
            {
                Record(new WorkflowStepTaskOverrideUpdated(this, previousUsers));
            }
        }

        public void UpdateDueDate(DateTime? dueDate)
        {
            // This is a nullable comparison, so a null date equals a null date and clearing a date
            // that is already empty does nothing.
            if (this.dueDate == dueDate)
            {
                return;
            }

            this.dueDate = dueDate;

            if (type == WorkflowLinkType.PBS)
            {
                // Null is passed in place of the previous users, because this method leaves the
                // users untouched.
                Record(new WorkflowStepPBSOverrideUpdated(this, null));
            }
            else
            {
                Record(new WorkflowStepTaskOverrideUpdated(this, null));
            }
        }

        /// <summary>
        /// Checks only that the override is not null, then awaits the callback, which does the
        /// deleting. No event is recorded here.
        /// </summary>
        public static async Task DeleteAsync(WorkflowStepOverride stepOverride, Func<WorkflowStepOverride, Task> onDeleteAsync)
        {
            if (stepOverride == null)
            {
                throw new ArgumentNullException(nameof(stepOverride));
            }

            await onDeleteAsync?.Invoke(stepOverride);
        }

        public WorkflowStepOverrideSnapshot GetSnapshot()
        {
            WorkflowStepOverrideSnapshot snapshot = new WorkflowStepOverrideSnapshot();

            snapshot.Id = id.Value;
            snapshot.Source = source.Value;
            snapshot.Step = Step.Value;
            snapshot.Type = type;
            snapshot.DueDate = dueDate;
            // Each user becomes a snapshot that holds only its User, and the result is a new list
            // rather than the live sequence.
            snapshot.AssociatedUsers = associatedUsers?.Select(a => new AssociatedUserSnapshot { User = a.User }).ToList() ??
                                       new List<AssociatedUserSnapshot>();

            return snapshot;
        }

        public static class Factory
        {
            public static WorkflowStepOverride CreatePBS(EntityId id, EntityId source, EntityId step, IEnumerable<AssociatedUser> associatedUsers = null, DateTime? dueDate = null)
            {
                WorkflowStepOverride stepOverride = new WorkflowStepOverride(id, source, step, WorkflowLinkType.PBS, associatedUsers, dueDate);

                // The previous users are empty when users were supplied and null when none were.
                stepOverride.Record(new WorkflowStepPBSOverrideUpdated(stepOverride, associatedUsers != null ? Enumerable.Empty<AssociatedUser>() : null));

                return stepOverride;
            }

            public static WorkflowStepOverride CreateTask(EntityId id, EntityId source, EntityId step, IEnumerable<AssociatedUser> associatedUsers = null, DateTime? dueDate = null)
            {
                WorkflowStepOverride stepOverride = new WorkflowStepOverride(id, source, step, WorkflowLinkType.Task, associatedUsers, dueDate);

                stepOverride.Record(new WorkflowStepTaskOverrideUpdated(stepOverride, associatedUsers != null ? Enumerable.Empty<AssociatedUser>() : null));

                return stepOverride;
            }

            public static WorkflowStepOverride CreateFrom(WorkflowStepOverrideSnapshot snapshot)
            {
                // A snapshot with no user list gives an empty list, and each stored User is
                // wrapped in a new AssociatedUser.
                List<AssociatedUser> users = new List<AssociatedUser>();

                if (snapshot.AssociatedUsers != null)
                {
                    foreach (AssociatedUserSnapshot associatedUser in snapshot.AssociatedUsers)
                    {
                        users.Add(new AssociatedUser(associatedUser.User));
                    }
                }

                return new WorkflowStepOverride(
                    snapshot.Id,
                    snapshot.Source,
                    snapshot.Step,
                    snapshot.Type,
                    users,
                    snapshot.DueDate);
            }
        }
    }
}
