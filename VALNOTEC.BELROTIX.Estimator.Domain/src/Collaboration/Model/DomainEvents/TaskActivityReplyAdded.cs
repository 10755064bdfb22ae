/*
 * Proposal-scoped Task event carrying the TaskComment and the TaskReply added to it. Both are
 * required, and the rest goes to the base constructor.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityReplyAdded : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityReplyAdded(TaskComment comment, TaskReply reply, Task task,
		                              StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			if (comment == null) throw new ArgumentNullException("comment");
			// The checks run in order, so a null comment is reported even if reply is also null.
			if (reply == null) throw new ArgumentNullException("reply");

			Comment = comment;
			Reply = reply;
		}

		public TaskComment Comment { get; private set; }

		/// <summary>
		/// Declared as Reply although the constructor takes a TaskReply, so readers get the wider
		/// type and must cast to reach TaskReply members.
		/// </summary>
		public Reply Reply { get; private set; }
	}
}
