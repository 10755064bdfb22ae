/*
 * Proposal-scoped collaboration event for a Task that also carries the TaskComment involved. Task,
 * user name, event info and proposal go to the base, and this constructor requires the comment.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityCommentCreated : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityCommentCreated(TaskComment comment, Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// This check runs after the base constructor, because the : base call executes first.
			if (comment == null) throw new ArgumentNullException("comment");

			Comment = comment;
		}

		public TaskComment Comment { get; private set; }
	}
}
