/*
 * Workflow step aggregate root: a named, positioned step of one workflow and proposal, with an
 * optional description and due date, an auto-lock flag, associated users and a last-step flag.
 * Factory.Create builds a new step and records WorkflowStepCreated. Factory.CreateFrom rebuilds a
 * step from a WorkflowStepSnapshot without events, and GetSnapshot reverses that. Each Update
 * overload changes one field, returns early when the value is unchanged, and otherwise records an
 * event that carries the old value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStep : AggregateRoot
    {
        #region Constructors

        /// <summary>
        /// Public, unlike the Workflow constructor, so a step built directly gets no creation
        /// event. Workflow, proposal and name are required and throw on null. Description and due
        /// date may stay null, and null associated users become an empty sequence.
        /// </summary>
        public WorkflowStep(
            EntityId id,
            EntityId workflow,
            EntityId proposal,
            StandardName name,
            StandardText description,
            int position,
            bool autoLock,
            DateTime? dueDate,
            IEnumerable<AssociatedUser> associatedUsers,
			bool isLastStep)
            : base(id)
        {
            this.workflow = workflow ?? throw new ArgumentNullException(nameof(workflow));
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.name = name ?? throw new ArgumentNullException(nameof(name));
			this.description = description;
            this.position = position;
            this.autoLock = autoLock;
            this.dueDate = dueDate;
            this.associatedUsers = associatedUsers ?? Enumerable.Empty<AssociatedUser>();
            this.isLastStep = isLastStep;
        }

        #endregion

        #region Type

        public static class Factory
        {
            #region Factory methods

            public static WorkflowStep Create(
                EntityId id,
                EntityId workflow,
                EntityId proposal,
                StandardName name,
                StandardText description,
                int position,
                bool autoLock,
                DateTime? dueDate,
				IEnumerable<AssociatedUser> associatedUsers,
				bool isLastStep = false)
            {
                var step = new WorkflowStep(
                    id,
                    workflow,
                    proposal,
                    name,
                    description,
                    position,
                    autoLock,
                    dueDate,
                    associatedUsers,
                    isLastStep);

                // The creation event is recorded only here; steps rebuilt through CreateFrom or
                // built with the constructor raise none.
                step.Record(new WorkflowStepCreated(step));

                return step;
            }

            public static WorkflowStep CreateFrom(WorkflowStepSnapshot snapshot)
            {
                // A null user list in the snapshot gives a step with no associated users.
                var associatedUsers = new List<AssociatedUser>();
                if (snapshot.AssociatedUsers != null)
                    foreach (var a in snapshot.AssociatedUsers)
                        associatedUsers.Add(new AssociatedUser(a.User));

                return new WorkflowStep(
                    snapshot.Id,
                    snapshot.Workflow,
                    snapshot.Proposal,
                    snapshot.Name,
                    snapshot.Description,
                    snapshot.Position,
                    snapshot.AutoLock,
                    snapshot.DueDate,
					associatedUsers,
					snapshot.IsLastStep);
            }

            #endregion
        }

        #endregion

        #region Properties

        private EntityId proposal;
		public EntityId Proposal => proposal;

        private EntityId workflow;
		public EntityId Workflow => workflow;

		private StandardName name;
		public StandardName Name => name;

		private StandardText description;
		public StandardText Description => description;

		/// <summary>
		/// Stored as given, with no range or uniqueness check in this class.
		/// </summary>
		private int position;
		public int Position => position;

		private bool autoLock;
		public bool AutoLock => autoLock;

		/// <summary>
		/// Has no public getter; it is read only by Update(DateTime?) and GetSnapshot.
		/// </summary>
		private DateTime? dueDate;

		private IEnumerable<AssociatedUser> associatedUsers;
		public IEnumerable<AssociatedUser> AssociatedUsers => associatedUsers;

        /// <summary>
        /// Has no public getter; it is set by the constructor and SetLast, and is read only by
        /// GetSnapshot.
        /// </summary>
        private bool isLastStep;

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the Update overloads, this records no event and always assigns, even when the
        /// flag is unchanged.
        /// </summary>
        public void SetLast(bool isLast) =>
            this.isLastStep = isLast;

		public void Update(StandardName name)
		{
			if (this.name == name)
				return;

			var old = this.name;
			this.name = name;
			Record(new WorkflowStepRenamed(this, old));
		}
		public void Update(StandardText description)
		{
			if (this.description == description)
				return;

			var old = this.description;
			this.description = description;
			Record(new WorkflowStepDescriptionUpdated(this, old));
		}
		public void Update(DateTime? dueDate)
		{
			// Nullable comparison treats null as equal to null, so clearing a due date that is
			// already empty records nothing.
			if (this.dueDate == dueDate)
				return;

			var old = this.dueDate;
			this.dueDate = dueDate;
			Record(new WorkflowStepDueDateUpdated(this, old));
		}
		public void Update(bool autoLock)
		{
			if (this.autoLock == autoLock)
				return;

			var old = this.autoLock;
			this.autoLock = autoLock;
			Record(new WorkflowStepAutoLockUpdated(this, old));
		}
		public void Update(IEnumerable<AssociatedUser> associatedUsers)
		{
			// Same early-return test as Workflow.UpdateUsers: equal counts and no current user
			// missing from the new list. For example, [A,B] against [B,A] records no event.
			if (this.AssociatedUsers.Count() == associatedUsers.Count() &&
				!this.associatedUsers.Except(associatedUsers).Any())
				return;

			var old = this.associatedUsers;
			this.associatedUsers = associatedUsers ?? Enumerable.Empty<AssociatedUser>();
			Record(new WorkflowStepAssociatedUsersUpdated(this, old));
		}

		#endregion

		#region Snapshot

		/// <summary>
		/// A null description maps to a null string, while the name is assumed present. The due
		/// date is copied as is, and the users are materialised into a new list of raw ids.
		/// </summary>
		public WorkflowStepSnapshot GetSnapshot() => new WorkflowStepSnapshot
		{
			Id = this.id.Value,
			Proposal = this.proposal.Value,
			Workflow = this.workflow.Value,
			Name = this.name.Value,
			Description = this.description?.Value,
			Position = this.position,
			AutoLock = this.autoLock,
			DueDate = this.dueDate,
			AssociatedUsers = this.associatedUsers.Select(a => new AssociatedUserSnapshot
			{
				User = a.User.Value
			}).ToList(),
            IsLastStep = this.isLastStep
		};

		#endregion
	}
}
