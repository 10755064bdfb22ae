/*
 * Proposal-scoped Task event for a TaskReply removed from a TaskComment. Both objects must be
 * non-null and are stored after the base constructor runs.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityReplyRemoved : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityReplyRemoved(TaskComment comment, TaskReply reply, Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			if (comment == null) throw new ArgumentNullException("comment");
			if (reply == null) throw new ArgumentNullException("reply");

			Comment = comment;
			Reply = reply;
		}

		public TaskComment Comment { get; private set; }

		/// <summary>
		/// Typed as Reply, not TaskReply, so TaskReply-specific members need a cast.
		/// </summary>
		public Reply Reply { get; private set; }
	}
}
