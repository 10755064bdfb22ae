/*
 * Proposal-scoped collaboration event over a Task with TaskEventInfo. It adds no state and relies
 * wholly on the base constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityCreated : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityCreated(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			
		}
	}
}
