/*
 * Proposal-scoped Task event carrying the Follower that was added. The task, user name, event info
 * and proposal go to the base, and the follower must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityFollowerAdded : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityFollowerAdded(Follower follower, Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// Runs after the base constructor, because the : base call executes first.
			if (follower == null) throw new ArgumentNullException("follower");

			Follower = follower;
		}

		public Follower Follower { get; private set; }
	}
}
