/*
 * Proposal-scoped Task event with no members of its own. All four arguments pass unchanged to the
 * base constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityLocked : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityLocked(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
		}
	}
}
