/*
 * Proposal-scoped Task event that keeps the task's former StandardName in Previous. The user name
 * passed to the base is a separate value.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityRenamed : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityRenamed(Task task, StandardName previous, StandardName userName, TaskEventInfo eventInfo,
		                           Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// A null previous name throws after the base constructor has already run.
			if (previous == null) throw new ArgumentNullException("previous");

			Previous = previous;
		}

		public StandardName Previous { get; private set; }
	}
}
