/*
 * Proposal-scoped collaboration event over a Task with TaskEventInfo. It only forwards its
 * arguments to the base and holds no state.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityImported : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityImported(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			
		}
	}
}
