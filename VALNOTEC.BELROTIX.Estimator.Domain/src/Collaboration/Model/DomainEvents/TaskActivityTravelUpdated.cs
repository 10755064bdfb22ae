/*
 * Proposal-scoped collaboration event over a Task with TaskEventInfo. It adds no state and
 * forwards every argument to the base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityTravelUpdated : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityTravelUpdated(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{	
		}
	}
}
