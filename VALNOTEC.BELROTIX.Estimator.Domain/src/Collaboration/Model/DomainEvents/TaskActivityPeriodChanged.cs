/*
 * Proposal-scoped Task event that records the task's Period before and after a change, alongside
 * the base collaboration data.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityPeriodChanged : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityPeriodChanged(Task task, Period previous, Period current, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// Only previous is checked; a null current is accepted and stored as is.
			if (previous == null) throw new ArgumentNullException("previous");

			Current = current;
			Previous = previous;
		}

		public Period Current { get; private set; }
		public Period Previous { get; private set; }
	}
}
