/*
 * Proposal-scoped collaboration event for a Task that records which TaskComment was removed. The
 * constructor passes the rest to the base and rejects a null comment.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityCommentDeleted : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityCommentDeleted(TaskComment comment, Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// The base constructor has already run when this throws.
			if (comment == null) throw new ArgumentNullException("comment");

			Comment = comment;
		}

		public TaskComment Comment { get; private set; }
	}
}
