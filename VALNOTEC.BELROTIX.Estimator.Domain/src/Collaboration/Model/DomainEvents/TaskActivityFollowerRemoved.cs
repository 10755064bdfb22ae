/*
 * Proposal-scoped Task event carrying the Follower that was removed. The constructor rejects a
 * null follower after the base has run.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityFollowerRemoved : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityFollowerRemoved(Follower follower, Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// A successful construction guarantees a non-null Follower.
			if (follower == null) throw new ArgumentNullException("follower");

			Follower = follower;
		}

		public Follower Follower { get; private set; }
	}
}
